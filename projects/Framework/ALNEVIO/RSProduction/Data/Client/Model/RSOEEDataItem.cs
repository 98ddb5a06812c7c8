/*
 * Declares the field state of a partial class that implements IRSProxyItem and
 * INotifyPropertyChanged. Static boolean switches are shared by every instance, while per-instance
 * fields hold extract values and derived totals. Public static counters hold process-wide totals,
 * and a static dictionary starts empty as null.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Generic;
using System.ComponentModel;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSOEEDataItem : IRSProxyItem, INotifyPropertyChanged
    {
        #region Private fields
        /// <summary>
        /// Static, so each switch applies to every instance at once and stays false until something
        /// assigns it.
        /// </summary>
        private static bool calculateManualScrapInTime;
        private static bool calculatePerformanceFromWeightedProducedUnits;
        private static bool calculateStopFromOptimalCycleTime;
        private static bool disableForcedStoppageWhenNoOrder;

        private static bool microstopAsPerformanceLoss;

        private static bool reworkAsQualityLoss;

        /// <summary>
        /// Per-instance values start at 0, which is also the default for a double field.
        /// </summary>
        private double extractStopTime = 0;
        private double extractRateTime = 0;
        private double extractOEEInterval = 0;
        private double extractProductionData = 0;

        /// <summary>
        /// Public and static, so any code can read or change these shared totals, and each starts
        /// at 0.
        /// </summary>
        public static double TimeSpentNoCache = 0;
        public static double TimeSpentCache = 0;
        public static double TimeSpentNoCacheThreaded = 0;

        //Derived data
        private double producedUnits_Scheduled_data;
        private double producedUnits_Total_data;
        private double cycles_Scheduled_data;
        private double cycles_Total_data;
        private double scrappedUnits_Scheduled_data;
        private double scrappedUnits_Total_data;
        private double reworkedUnits_Scheduled_data;
        private double reworkedUnits_Total_data;
        private double totalDuration_data;
        private double scheduledDuration_data;
        private double excludedDuration_data;
        /// <summary>
        /// Stop counts are stored as long, so they hold whole numbers, while durations and unit
        /// amounts are double and can hold fractions.
        /// </summary>
        private long numberOfProductionStops_data;
        private long numberOfMicroStops_data;
        private long numberOfSetupStops_data;
        private long numberOfNoWorkTimeStops_data;

        private double stopDuration_data;
        private double setupStopDuration_data;
        private double noWorkTimeStopDuration_data;


        private double producedUnitsGoalValue_data;
        private double producedUnitsMaxValue_data;
        private double optimalProducedUnits_data;

        #endregion Private fields

        /// <summary>
        /// Starts null, so it must be assigned before any lookup, and each string key maps to one
        /// IRSProxyItem.
        /// </summary>
        private static Dictionary<string, IRSProxyItem> OverrideProperties = null;
    }
}
