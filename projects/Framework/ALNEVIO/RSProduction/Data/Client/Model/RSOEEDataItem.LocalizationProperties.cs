/*
 * Turns the item's raw OEE figures into display strings for the UI and for serialization. Every
 * getter first asks IsOverride with its own name and, if that is true, returns
 * CalculateOverrideValue for that name. Otherwise it formats a backing _data value. Percentages
 * are rounded to one decimal and get a "%" suffix. Unit counts are rounded the same way with no
 * suffix. Durations go through the FormatTimeSpan extension. OEE and Availability show the
 * localized "NO_DATA" text from Environment.Current when there is no positive scheduled duration.
 * ResetData zeroes the raw counters and durations kept in the backing fields this class shares
 * with its other parts.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System;
using ALNEVIO.RSProduction.Utils.Time;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSOEEDataItem : IRSProxyItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Sets each listed counter, cycle-time and duration backing field to zero. Some of these
        /// names are lower-case fields and others are the upper-case names declared elsewhere in
        /// the class. Once scheduledDuration_data is zero, NoData reads true and Availability shows
        /// the no-data text, unless an override is active. Derived percentage fields such as
        /// OEE_data are not assigned here.
        /// </summary>
        private void ResetData()
        {
            producedUnits_Total_data = 0;
            scrappedUnits_Total_data = 0;
            reworkedUnits_Total_data = 0;
            totalDuration_data = 0;
            scheduledDuration_data = 0;
            ExcludedDuration_data = 0;
            producedUnits_Scheduled_data = 0;
            scrappedUnits_Scheduled_data = 0;
            reworkedUnits_Scheduled_data = 0;
            numberOfProductionStops_data = 0;
            numberOfMicroStops_data = 0;
            numberOfSetupStops_data = 0;
            numberOfNoWorkTimeStops_data = 0;
            stopDuration_data = 0;
            setupStopDuration_data = 0;
            noWorkTimeStopDuration_data = 0;
            optimalProducedUnits_data = 0;
            LongestCycleTime_data = 0;
            OptimalCycleTime_data = 0;
            MinCycleTime_data = 0;
            MaxCycleTime_data = 0;
            Cycles_Total_data = 0;
            Cycles_Scheduled_data = 0;
            UsedEffectiveTime_data = 0;
            ScrappedEffectiveTime_data = 0;
            ReworkedEffectiveTime_data = 0;
            MicroStopDuration_data = 0;
            OptimalProducedUnitsNoMicroStop_data = 0;
        }
        /// <summary>
        /// Builds a new list from the values of calculatedWorkTimes on every read, in the
        /// dictionary's enumeration order. Adding or removing entries in the returned list leaves
        /// the dictionary unchanged.
        /// </summary>
        public List<CalculatedWorkTime> CalculatedWorkTimes => calculatedWorkTimes.Values.ToList();

        #region LocalizationProperties
        /// <summary>
        /// The override check runs first, so an override keyed "OEE" wins even when there is no
        /// scheduled time. Otherwise OEE_data is rounded to one decimal and suffixed, so 72.46
        /// becomes "72.5%". ToString follows the current culture, so the decimal separator may be a
        /// comma. A zero or negative ScheduledDuration_data gives the "NO_DATA" language string
        /// instead.
        /// </summary>
        [DataMember]
        public string OEE
        {
            get
            {
                if (IsOverride("OEE"))
                    return CalculateOverrideValue("OEE");

                if (ScheduledDuration_data > 0)
                    return Math.Round(OEE_data, 1).ToString() + "%";
                else
                    return Environment.Current.GetLanguageString("NO_DATA", true);
            }
        }
        /// <summary>
        /// Follows the same pattern as OEE, but the guard reads the field scheduledDuration_data
        /// rather than the ScheduledDuration_data member that OEE checks.
        /// </summary>
        [DataMember]
        public string Availability
        {
            get
            {
                if (IsOverride("Availability"))
                    return CalculateOverrideValue("Availability");

                if (scheduledDuration_data > 0)
                    return Math.Round(Availability_data, 1).ToString() + "%";
                else
                    return Environment.Current.GetLanguageString("NO_DATA", true);
            }
        }
        /// <summary>
        /// True only when scheduledDuration_data is exactly zero. A negative value gives false,
        /// even though Availability then shows the no-data text. Here the result of
        /// CalculateOverrideValue is returned as a bool, while the same call feeds string
        /// properties elsewhere.
        /// </summary>
        [DataMember]
        public bool NoData
        {
            get
            {
                if (IsOverride("NoData"))
                    return CalculateOverrideValue("NoData");

                return scheduledDuration_data == 0;
            }
        }
        /// <summary>
        /// Error and ErrorMessage are plain serialized auto-properties with no override check, and
        /// nothing in this part of the class assigns them.
        /// </summary>
        [DataMember]
        public bool Error
        {
            get;
            set;
        }
        [DataMember]
        public string ErrorMessage
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike OEE and Availability, this getter has no scheduled-duration guard. With zero data
        /// it shows "0%" rather than the no-data text.
        /// </summary>
        [DataMember]
        public string Performance
        {
            get
            {
                if (IsOverride("Performance"))
                    return CalculateOverrideValue("Performance");

                return Math.Round(Performance_data, 1).ToString() + "%";
            }
        }
        [DataMember]
        public string Quality
        {
            get
            {
                if (IsOverride("Quality"))
                    return CalculateOverrideValue("Quality");

                return Math.Round(Quality_data, 1).ToString() + "%";
            }
        }
        /// <summary>
        /// Each override key is a string literal equal to the property name. Renaming a property
        /// does not change the key it checks, so overrides stored under the old name would stop
        /// matching.
        /// </summary>
        [DataMember]
        public string AvailabilityLoss
        {
            get
            {
                if (IsOverride("AvailabilityLoss"))
                    return CalculateOverrideValue("AvailabilityLoss");

                return Math.Round(AvailabilityLoss_data, 1).ToString() + "%";
            }
        }
        [DataMember]
        public string PerformanceLoss
        {
            get
            {
                if (IsOverride("PerformanceLoss"))
                    return CalculateOverrideValue("PerformanceLoss");

                return Math.Round(PerformanceLoss_data, 1).ToString() + "%";
            }
        }
        [DataMember]
        public string QualityLoss
        {
            get
            {
                if (IsOverride("QualityLoss"))
                    return CalculateOverrideValue("QualityLoss");

                return Math.Round(QualityLoss_data, 1).ToString() + "%";
            }
        }
        /// <summary>
        /// The Total variants read their own *_Total data fields and repeat the same
        /// override-then-round shape as the scheduled figures above.
        /// </summary>
        [DataMember]
        public string OEETotal
        {
            get
            {
                if (IsOverride("OEETotal"))
                    return CalculateOverrideValue("OEETotal");

                return Math.Round(OEETotal_data, 1).ToString() + "%";
            }
        }
        [DataMember]
        public string AvailabilityTotal
        {
            get
            {
                if (IsOverride("AvailabilityTotal"))
                    return CalculateOverrideValue("AvailabilityTotal");

                return Math.Round(AvailabilityTotal_data, 1).ToString() + "%";
            }
        }
        [DataMember]
        public string PerformanceTotal
        {
            get
            {
                if (IsOverride("PerformanceTotal"))
                    return CalculateOverrideValue("PerformanceTotal");

                return Math.Round(PerformanceTotal_data, 1).ToString() + "%";
            }
        }
        [DataMember]
        public string QualityTotal
        {
            get
            {
                if (IsOverride("QualityTotal"))
                    return CalculateOverrideValue("QualityTotal");

                return Math.Round(QualityTotal_data, 1).ToString() + "%";
            }
        }
        [DataMember]
        public string AvailabilityLossTotal
        {
            get
            {
                if (IsOverride("AvailabilityLossTotal"))
                    return CalculateOverrideValue("AvailabilityLossTotal");

                return Math.Round(AvailabilityLossTotal_data, 1).ToString() + "%";
            }
        }
        [DataMember]
        public string PerformanceLossTotal
        {
            get
            {
                if (IsOverride("PerformanceLossTotal"))
                    return CalculateOverrideValue("PerformanceLossTotal");

                return Math.Round(PerformanceLossTotal_data, 1).ToString() + "%";
            }
        }
        /// <summary>
        /// From this property on, none of the properties in this region carry the DataMember
        /// attribute that the earlier ones have.
        /// </summary>
        public string QualityLossTotal
        {
            get
            {
                if (IsOverride("QualityLossTotal"))
                    return CalculateOverrideValue("QualityLossTotal");

                return Math.Round(QualityLossTotal_data, 1).ToString() + "%";
            }
        }
        /// <summary>
        /// GoalValue_data is formatted like the other percentages, e.g. 85 becomes "85%".
        /// </summary>
        public string GoalValue
        {
            get
            {
                if (IsOverride("GoalValue"))
                    return CalculateOverrideValue("GoalValue");

                return Math.Round(GoalValue_data, 1).ToString() + "%";
            }
        }
        /// <summary>
        /// There is no "%" suffix here, and the sign is kept as computed, so -3.26 becomes "-3.3".
        /// </summary>
        public string DifferenceFromGoal_Units
        {
            get
            {
                if (IsOverride("DifferenceFromGoal_Units"))
                    return CalculateOverrideValue("DifferenceFromGoal_Units");

                return Math.Round(DifferenceFromGoal_Units_data, 1).ToString();
            }
        }
        /// <summary>
        /// Values of 1 or more are formatted directly. Anything below 1 is negated before
        /// formatting and prefixed with "-". For example, -90 becomes 90, is passed to
        /// FormatTimeSpan(false), and the result is shown after a minus sign.
        /// </summary>
        public string DifferenceFromGoal_Time
        {
            get
            {
                if (IsOverride("DifferenceFromGoal_Time"))
                    return CalculateOverrideValue("DifferenceFromGoal_Time");

                if (DifferenceFromGoal_Time_data >= 1)
                    return DifferenceFromGoal_Time_data.FormatTimeSpan(false);
                else
                    return "-" + (-1.0 * DifferenceFromGoal_Time_data).FormatTimeSpan(false);
            }
        }
        /// <summary>
        /// Counts keep only one decimal after Math.Round, and ToString drops a trailing zero. So
        /// 12.04 rounds to 12.0 and shows as "12".
        /// </summary>
        public string ProducedUnits_Scheduled
        {
            get
            {
                if (IsOverride("ProducedUnits_Scheduled"))
                    return CalculateOverrideValue("ProducedUnits_Scheduled");

                return Math.Round(ProducedUnits_Scheduled_data, 1).ToString();
            }
        }
        public string ProducedUnits_Total
        {
            get
            {
                if (IsOverride("ProducedUnits_Total"))
                    return CalculateOverrideValue("ProducedUnits_Total");

                return Math.Round(ProducedUnits_Total_data, 1).ToString() ?? "";
            }
        }
        /// <summary>
        /// Approved counts read their own ApprovedUnits_*_data values rather than being worked out
        /// from produced and scrapped units in this getter.
        /// </summary>
        public string ApprovedUnits_Scheduled
        {
            get
            {
                if (IsOverride("ApprovedUnits_Scheduled"))
                    return CalculateOverrideValue("ApprovedUnits_Scheduled");

                return Math.Round(ApprovedUnits_Scheduled_data, 1).ToString();
            }
        }
        public string ApprovedUnits_Total
        {
            get
            {
                if (IsOverride("ApprovedUnits_Total"))
                    return CalculateOverrideValue("ApprovedUnits_Total");

                return Math.Round(ApprovedUnits_Total_data, 1).ToString() ?? "";
            }
        }
        public string ScrappedUnits_Scheduled
        {
            get
            {
                if (IsOverride("ScrappedUnits_Scheduled"))
                    return CalculateOverrideValue("ScrappedUnits_Scheduled");

                return Math.Round(ScrappedUnits_Scheduled_data, 1).ToString() ?? "";
            }
        }
        public string ScrappedUnits_Total
        {
            get
            {
                if (IsOverride("ScrappedUnits_Total"))
                    return CalculateOverrideValue("ScrappedUnits_Total");

                return Math.Round(ScrappedUnits_Total_data, 1).ToString() ?? "";
            }
        }
        public string ReworkedUnits_Scheduled
        {
            get
            {
                if (IsOverride("ReworkedUnits_Scheduled"))
                    return CalculateOverrideValue("ReworkedUnits_Scheduled");

                return Math.Round(ReworkedUnits_Scheduled_data, 1).ToString() ?? "";
            }
        }
        public string ReworkedUnits_Total
        {
            get
            {
                if (IsOverride("ReworkedUnits_Total"))
                    return CalculateOverrideValue("ReworkedUnits_Total");

                return Math.Round(ReworkedUnits_Total_data, 1).ToString() ?? "";
            }
        }
        /// <summary>
        /// Durations are passed straight to FormatTimeSpan from the Utils.Time namespace with false
        /// as its argument. No rounding is applied in this class before that call.
        /// </summary>
        public string TotalDuration
        {
            get
            {
                if (IsOverride("TotalDuration"))
                    return CalculateOverrideValue("TotalDuration");

                return TotalDuration_data.FormatTimeSpan(false);
            }
        }
        public string BreakDuration
        {
            get
            {
                if (IsOverride("BreakDuration"))
                    return CalculateOverrideValue("BreakDuration");

                return BreakDuration_data.FormatTimeSpan(false);
            }
        }
        public string ProductionTimeDuration
        {
            get
            {
                if (IsOverride("ProductionTimeDuration"))
                    return CalculateOverrideValue("ProductionTimeDuration");

                return ProductionTimeDuration_data.FormatTimeSpan(false);
            }
        }
        /// <summary>
        /// The three stop durations are added before a single formatting call, e.g. 600 + 300 + 120
        /// gives 1020. MicroStopDuration_data is not part of this sum.
        /// </summary>
        public string TotalStopTimeDuration
        {
            get
            {
                if (IsOverride("TotalStopTimeDuration"))
                    return CalculateOverrideValue("TotalStopTimeDuration");

                return (StopDuration_data + SetupStopDuration_data + noWorkTimeStopDuration_data).FormatTimeSpan(false);
            }
        }

        /// <summary>
        /// Reads ScheduledDuration_data, the same member that OEE uses for its no-data check.
        /// </summary>
        public string ScheduledDuration
        {
            get
            {
                if (IsOverride("ScheduledDuration"))
                    return CalculateOverrideValue("ScheduledDuration");

                return ScheduledDuration_data.FormatTimeSpan(false);
            }
        }
        public string ExcludedDuration
        {
            get
            {
                if (IsOverride("ExcludedDuration"))
                    return CalculateOverrideValue("ExcludedDuration");

                return ExcludedDuration_data.FormatTimeSpan(false);
            }
        }
        /// <summary>
        /// Shows the same quantity as ScheduledDuration, but reads the field scheduledDuration_data
        /// and has its own override key "Duration". The two can therefore differ when only one of
        /// them is overridden.
        /// </summary>
        public string Duration
        {
            get
            {
                if (IsOverride("Duration"))
                    return CalculateOverrideValue("Duration");

                return scheduledDuration_data.FormatTimeSpan(false);
            }
        }
        #endregion LocalizationProperties

    }
}
