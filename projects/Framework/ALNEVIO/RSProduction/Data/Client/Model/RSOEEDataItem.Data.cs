using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Domain.BI.Models;
using System.ComponentModel.DataAnnotations;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// The data item members (ID, definition, references, change notices) come from RSProxyItem;
    /// here the remaining figures the display properties read.
    /// </summary>
    public partial class RSOEEDataItem : RSProxyItem
    {
        [Display(AutoGenerateField = false)]
        public TypeOfOEE TypeOfOEE { get; set; }

        public double ReworkedUnits_Total_data { get; set; }
        public double Cycles_Scheduled_data { get; set; }
        public double Cycles_Total_data { get; set; }
        public double BreakDuration_data { get; set; }
        public double GoalValueTimeFactor_data { get; set; }
        public double AssignedTime_data { get; set; }
        public double LongestCycleTime_data { get; set; }
        public double OptimalCycleTime_data { get; set; }
        public double MinCycleTime_data { get; set; }
        public double MaxCycleTime_data { get; set; }

        /// <summary>
        /// Produced less scrapped units.
        /// </summary>
        public double ApprovedUnits_Scheduled_data => ProducedUnits_Scheduled_data - ScrappedUnits_Scheduled_data;
        public double ApprovedUnits_Total_data => ProducedUnits_Total_data - ScrappedUnits_Total_data;

        /// <summary>
        /// Approved units above (positive) or below (negative) the units the goal OEE asks for.
        /// </summary>
        public double DifferenceFromGoal_Units_data => ApprovedUnits_Scheduled_data - ProducedUnitsGoalValue_data;

        /// <summary>
        /// DifferenceFromGoal_Units_data in seconds at the optimal rate (scheduled time per optimal unit).
        /// </summary>
        public double DifferenceFromGoal_Time_data => OptimalProducedUnits_data > 0 ? DifferenceFromGoal_Units_data * ScheduledDuration_data / OptimalProducedUnits_data : 0;

        public double AvailabilityLossTotal_data => 100 - AvailabilityTotal_data;

        /// <summary>
        /// Performance loss weighted by the share of production time in the total time.
        /// </summary>
        public double PerformanceLossTotal_data => TotalDuration_data > 0 ? (100 - PerformanceTotal_data) * (ProductionTimeDuration_data / TotalDuration_data) : 0;

        public double QualityLossTotal_data
        {
            get
            {
                var rest = 100 - PerformanceLossTotal_data - AvailabilityLossTotal_data - OEETotal_data;
                return rest > 0 ? rest : 0;
            }
        }

        /// <summary>
        /// True when a script override is registered for the property.
        /// </summary>
        private bool IsOverride(string propertyName)
        {
            return OverrideProperties != null && OverrideProperties.ContainsKey(propertyName);
        }
    }
}
