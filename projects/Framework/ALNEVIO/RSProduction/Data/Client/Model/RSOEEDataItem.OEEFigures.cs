/*
 * Computes the time, rate, OEE and loss figures of an OEE data item from raw unit counts and
 * durations. The figures are computed fresh on each read and nothing is cached, so a change to any
 * raw value shows up the next time a figure is read. Most figures first ask IsOverride with their
 * own property name and, if it says yes, return CalculateOverrideValue for that name instead.
 * Availability, Performance and Quality feed OEE_data, and the loss figures are split so that they
 * stack toward 100 together with OEE. The Total variants repeat the calculation over
 * TotalDuration_data and the total unit counts.
 */
using System;
using ALNEVIO.RSProduction.Utils.Time;
using System.Runtime.Serialization;

using ALNEVIO.RSProduction.Framework.Data.Model;


using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSOEEDataItem : IRSProxyItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Threshold that GoalValueColorString compares OEE_data against; it depends only on
        /// TypeOfOEE.
        /// </summary>
        public double GoalValue_data
        {
            get
            {
                if (TypeOfOEE == RSProduction.Domain.BI.Models.TypeOfOEE.CTQ)
                {
                    return 99.99;
                }
                else
                {
                    return 85;
                }
            }
        }


        /// <summary>
        /// Scheduled time minus excluded, stop, setup and no-work time, for example 480 - (30 + 40
        /// + 20 + 10) = 380. It goes negative if the deductions exceed the scheduled time, so
        /// readers guard their own divisions.
        /// </summary>
        public double ProductionTimeDuration_data
        {
            get
            {
                return ScheduledDuration_data - (ExcludedDuration_data + StopDuration_data + SetupStopDuration_data + NoWorkTimeStopDuration_data);
            }
        }


        /// <summary>
        /// The divisor adds scheduled and total produced units, and only a zero sum returns 0.
        /// </summary>
        public double AverageTimePerUnit_data
        {
            get
            {
                if ((ProducedUnits_Scheduled_data + ProducedUnits_Total_data) == 0)
                {
                    return 0;
                }

                // Example: 380 * 60 / (100 + 100) = 114.
                return ProductionTimeDuration_data * 60 / (ProducedUnits_Scheduled_data + ProducedUnits_Total_data);
            }
        }


        /// <summary>
        /// Both branches compute units * 3600 / time, for example 100 * 60 / (7200 / 60) = 50.
        /// </summary>
        public double AverageUnitsPerHour_data
        {
            get
            {
                if (MicrostopAsPerformanceLoss)
                {
                    // Subtracting MicroStopDuration_data inside the parentheses adds microstop
                    // time back into the net time, so microstops lower the rate instead of
                    // shrinking the time base.
                    var NetProductionTime = ScheduledDuration_data - (ExcludedDuration_data + StopDuration_data - MicroStopDuration_data + SetupStopDuration_data + NoWorkTimeStopDuration_data);
                    return NetProductionTime != 0 ? ProducedUnits_Scheduled_data * 60 / (NetProductionTime / 60) : 0;
                }

                // Only a zero time is guarded; any other value, including a negative one, is
                // divided through.
                return ProductionTimeDuration_data != 0 ? ProducedUnits_Scheduled_data * 60 / (ProductionTimeDuration_data / 60) : 0;
            }
        }


        /// <summary>
        /// Computes units * 60 / time with no microstop variant, for example 100 / (7200 / 60) ≈
        /// 0.83.
        /// </summary>
        public double AverageUnitsPerMinute_data
        {
            get
            {
                return ProductionTimeDuration_data != 0 ? ProducedUnits_Scheduled_data / (ProductionTimeDuration_data / 60) : 0;
            }
        }


        /// <summary>
        /// Raw inputs ending in _data are plain settable values; the string properties below format
        /// them for display unless an override applies.
        /// </summary>
        public double ProducedUnits_Scheduled_data { get; set; }

        public double ProducedUnits_Total_data { get; set; }

        public double ScrappedUnits_Scheduled_data { get; set; }

        public double ScrappedUnits_Total_data { get; set; }

        public double ReworkedUnits_Scheduled_data { get; set; }

        public double TotalDuration_data { get; set; }

        public double ScheduledDuration_data { get; set; }

        public double ExcludedDuration_data { get; set; }

        public long NumberOfProductionStops_data { get; set; }

        /// <summary>
        /// Each display property passes its own name to IsOverride and CalculateOverrideValue, so
        /// the string must match the property name for an override to be found.
        /// </summary>
        public string NumberOfProductionStops
        {
            get
            {
                if (IsOverride("NumberOfProductionStops"))
                {
                    return (string)CalculateOverrideValue("NumberOfProductionStops");
                }


                return NumberOfProductionStops_data.ToString();
            }
        }


        public long NumberOfMicroStops_data { get; set; }

        public string NumberOfMicroStops
        {
            get
            {
                if (IsOverride("NumberOfMicroStops"))
                {
                    return (string)CalculateOverrideValue("NumberOfMicroStops");
                }


                return NumberOfMicroStops_data.ToString();
            }
        }


        public long NumberOfSetupStops_data { get; set; }

        public string NumberOfSetupStops
        {
            get
            {
                if (IsOverride("NumberOfSetupStops"))
                {
                    return (string)CalculateOverrideValue("NumberOfSetupStops");
                }


                return NumberOfSetupStops_data.ToString();
            }
        }


        public string AverageUnitsPerHour
        {
            get
            {
                if (IsOverride("AverageUnitsPerHour"))
                {
                    return (string)CalculateOverrideValue("AverageUnitsPerHour");
                }


                // Rounds to one decimal before formatting, so 49.96 shows as 50.
                return Math.Round(AverageUnitsPerHour_data, 1).ToString();
            }
        }


        public string AverageUnitsPerMinute
        {
            get
            {
                if (IsOverride("AverageUnitsPerMinute"))
                {
                    return (string)CalculateOverrideValue("AverageUnitsPerMinute");
                }

                return Math.Round(AverageUnitsPerMinute_data, 1).ToString();
            }
        }

        public string AverageTimePerUnit
        {
            get
            {
                if (IsOverride("AverageTimePerUnit"))
                {
                    return (string)CalculateOverrideValue("AverageTimePerUnit");
                }


                // The second argument is true only when the average is below 60.
                return AverageTimePerUnit_data.FormatTimeSpan(AverageTimePerUnit_data < 60);
            }
        }

        public long NumberOfNoWorkTimeStops_data { get; set; }

        public string NumberOfNoWorkTimeStops
        {
            get
            {
                if (IsOverride("NumberOfNoWorkTimeStops"))
                {
                    return (string)CalculateOverrideValue("NumberOfNoWorkTimeStops");
                }

                return NumberOfNoWorkTimeStops_data.ToString();
            }
        }


        /// <summary>
        /// The formulas in this file treat MicroStopDuration_data as part of this value: they
        /// subtract it again whenever microstops count as performance loss.
        /// </summary>
        public double StopDuration_data { get; set; }

        public string StopDuration
        {
            get
            {
                if (IsOverride("StopDuration"))
                {
                    return (string)CalculateOverrideValue("StopDuration");
                }


                return StopDuration_data.FormatTimeSpan(false);
            }
        }


        public double SetupStopDuration_data { get; set; }

        public string SetupStopDuration
        {
            get
            {
                if (IsOverride("SetupStopDuration"))
                {
                    return (string)CalculateOverrideValue("SetupStopDuration");
                }


                return SetupStopDuration_data.FormatTimeSpan(false);
            }
        }


        public double NoWorkTimeStopDuration_data { get; set; }

        public string NoWorkTimeStopDuration
        {
            get
            {
                if (IsOverride("NoWorkTimeStopDuration"))
                {
                    return (string)CalculateOverrideValue("NoWorkTimeStopDuration");
                }


                return NoWorkTimeStopDuration_data.FormatTimeSpan(false);
            }
        }


        public double ProducedUnitsGoalValue_data { get; set; }

        public string ProducedUnitsGoalValue
        {
            get
            {
                if (IsOverride("ProducedUnitsGoalValue"))
                {
                    return (string)CalculateOverrideValue("ProducedUnitsGoalValue");
                }


                return Math.Round(ProducedUnitsGoalValue_data, 1).ToString();
            }
        }

        public double ProducedUnitsMaxValue_data { get; set; }

        public string ProducedUnitsMaxValue
        {
            get
            {
                if (IsOverride("ProducedUnitsMaxValue"))
                {
                    return (string)CalculateOverrideValue("ProducedUnitsMaxValue");
                }

                return Math.Round(ProducedUnitsMaxValue_data, 1).ToString();
            }
        }
        
        public double OptimalProducedUnits_data { get; set; }

        public string OptimalProducedUnits
        {
            get
            {
                if (IsOverride("OptimalProducedUnits"))
                {
                    return (string)CalculateOverrideValue("OptimalProducedUnits");
                }


                return Math.Round(OptimalProducedUnits_data, 1).ToString();
            }
        }
        
        /// <summary>
        /// Effective times are the weighted counterparts of the unit counts, used whenever
        /// CalculatePerformanceFromWeightedProducedUnits is set.
        /// </summary>
        public double UsedEffectiveTime_data { get; set; }

        public double ScrappedEffectiveTime_data { get; set; }

        public double ReworkedEffectiveTime_data { get; set; }

        public double MicroStopDuration_data { get; set; }

        /// <summary>
        /// Performance denominator used instead of OptimalProducedUnits_data when microstops count
        /// as performance loss.
        /// </summary>
        public double OptimalProducedUnitsNoMicroStop_data { get; set; }

        /// <summary>
        /// Uses red when OEE_data falls below GoalValue_data, green when it reaches it, and gray
        /// when there is no data or no scheduled time.
        /// </summary>
        [Display(AutoGenerateField = false), DataMember]
        public string GoalValueColorString
        {
            get
            {
                if (IsOverride("GoalValueColorString"))
                {
                    return (string)CalculateOverrideValue("GoalValueColorString");
                }

                if (NoData == false && ScheduledDuration_data != 0)
                {
                    // The negated <= form also sends a NaN OEE_data to the red branch, since every
                    // comparison with NaN is false.
                    if (!(GoalValue_data <= OEE_data))
                    {
                        return "#fffb0000"; //Red
                    }
                    else
                    {
                        return "#ff008000"; //Green
                    }
                }
                else
                {
                    return "#ffa9a9a9";//Gray
                }
            }
        }

        /// <summary>
        /// Multiplies the three percentages as fractions. Example: 84.4% * 70% * 83.3% ≈ 49.2.
        /// </summary>
        [Display(AutoGenerateField = false), DataMember]
        public double OEE_data
        {
            get
            {
                if (IsOverride("OEE_data"))
                {
                    return CalculateOverrideValue("OEE_data");
                }

                return (Availability_data / 100) * (Performance_data / 100) * (Quality_data / 100) * 100;
            }
        }
        
        [Display(AutoGenerateField = false), DataMember]
        public double Availability_data
        {
            get
            {
                if (IsOverride("Availability_data"))
                {
                    return CalculateOverrideValue("Availability_data");
                }

                // With MicrostopAsPerformanceLoss set, microstop time is added back to the
                // numerator, so it counts against Performance_data rather than availability.
                double MS_Duration = 0.0;

                if (MicrostopAsPerformanceLoss)
                {
                    MS_Duration = MicroStopDuration_data;
                }

                double percentage;
                // No net available time gives 0 rather than a division by zero or by a negative
                // number.
                if ((ScheduledDuration_data - ExcludedDuration_data) > 0)
                {
                    // Both numerator and denominator exclude the excluded time. Example:
                    // (480 - 30 - 40 - 20 - 10) / (480 - 30) * 100 ≈ 84.4%.
                    percentage = ((ScheduledDuration_data - ExcludedDuration_data - StopDuration_data - SetupStopDuration_data - NoWorkTimeStopDuration_data + MS_Duration) / (ScheduledDuration_data - ExcludedDuration_data)) * 100;
                }
                else
                {
                    percentage = 0.0;
                }
                // The result is clamped to 0..100, because the deductions can exceed the net time
                // or the added microstop time can push it above.
                if (percentage > 100)
                {
                    percentage = 100;
                }
                if (percentage < 0)
                {
                    percentage = 0;
                }
                return percentage;
            }
        }

        [Display(AutoGenerateField = false), DataMember]
        public double Performance_data
        {
            get
            {
                if (IsOverride("Performance_data"))
                {
                    return CalculateOverrideValue("Performance_data");
                }

                double percentage;

                // Chooses one of four formulas from the two flags: time-weighted or unit-based,
                // each with or without microstop time in the base.
                if (MicrostopAsPerformanceLoss && CalculatePerformanceFromWeightedProducedUnits)
                {
                    // Ratio of used effective time to production time plus microstop time.
                    // Reworked effective time is subtracted here unless rework is counted as a
                    // quality loss. A non-positive base yields 100.
                    percentage = (ProductionTimeDuration_data + MicroStopDuration_data) > 0 ? ((UsedEffectiveTime_data - (ReworkAsQualityLoss ? 0.0 : ReworkedEffectiveTime_data)) / (ProductionTimeDuration_data + MicroStopDuration_data)) * 100 : 100;
                }
                else if (MicrostopAsPerformanceLoss)
                {
                    // Unit ratio against the no-microstop optimum. The comparison uses produced
                    // units before rework is subtracted, and producing at least the optimum gives
                    // 100 outright.
                    percentage = OptimalProducedUnitsNoMicroStop_data > 0 ? (OptimalProducedUnitsNoMicroStop_data > ProducedUnits_Scheduled_data ? (ProducedUnits_Scheduled_data - (ReworkAsQualityLoss ? 0.0 : ReworkedUnits_Scheduled_data)) / OptimalProducedUnitsNoMicroStop_data * 100 : 100) : 100;
                }
                else if (CalculatePerformanceFromWeightedProducedUnits)
                {
                    // Same as the weighted branch above but without microstop time, so the base is
                    // ProductionTimeDuration_data alone.
                    percentage = ProductionTimeDuration_data > 0 ? ((UsedEffectiveTime_data - (ReworkAsQualityLoss ? 0.0 : ReworkedEffectiveTime_data)) / ProductionTimeDuration_data) * 100 : 100;
                }
                else
                {
                    // Example: optimal 200, produced 150, reworked 10, rework not a quality loss:
                    // (150 - 10) / 200 * 100 = 70.
                    percentage = OptimalProducedUnits_data > 0 ? (OptimalProducedUnits_data > ProducedUnits_Scheduled_data ? (ProducedUnits_Scheduled_data - (ReworkAsQualityLoss ? 0.0 : ReworkedUnits_Scheduled_data)) / OptimalProducedUnits_data * 100 : 100) : 100;
                }

                // Rework subtraction can make the ratio negative, so the result is clamped to
                // 0..100.
                if (percentage > 100)
                {
                    percentage = 100;
                }
                if (percentage < 0)
                {
                    percentage = 0;
                }

                return percentage;
            }
        }
        
        /// <summary>
        /// Share of good output. Scrap is always deducted; rework is deducted only when
        /// ReworkAsQualityLoss is set, which mirrors Performance_data.
        /// </summary>
        [Display(AutoGenerateField = false), DataMember]
        public double Quality_data
        {
            get
            {
                if (IsOverride("Quality_data"))
                {
                    return CalculateOverrideValue("Quality_data");
                }

                double percentage;

                if (CalculatePerformanceFromWeightedProducedUnits)
                {
                    // A negative good amount gives 0, and zero used effective time gives 100.
                    percentage = ((UsedEffectiveTime_data - ScrappedEffectiveTime_data - (ReworkAsQualityLoss ? ReworkedEffectiveTime_data : 0.0)) >= 0 ? ((UsedEffectiveTime_data > 0) ? (UsedEffectiveTime_data - ScrappedEffectiveTime_data - (ReworkAsQualityLoss ? ReworkedEffectiveTime_data : 0.0)) / UsedEffectiveTime_data * 100 : 100) : 0);
                }
                else
                {
                    // Example: produced 150, scrapped 15, reworked 10 with ReworkAsQualityLoss
                    // set: (150 - 15 - 10) / 150 * 100 ≈ 83.3.
                    percentage = ((ProducedUnits_Scheduled_data - ScrappedUnits_Scheduled_data - (ReworkAsQualityLoss ? ReworkedUnits_Scheduled_data : 0.0)) >= 0 ? ((ProducedUnits_Scheduled_data) > 0 ? (ProducedUnits_Scheduled_data - ScrappedUnits_Scheduled_data - (ReworkAsQualityLoss ? ReworkedUnits_Scheduled_data : 0.0)) / ProducedUnits_Scheduled_data * 100 : 100) : 0);
                }

                if (percentage > 100)
                {
                    percentage = 100;
                }
                if (percentage < 0)
                {
                    percentage = 0;
                }

                return percentage;
            }
        }
        
        private double SubOEE
        {
            get
            {
                if (IsOverride("SubOEE"))
                {
                    return CalculateOverrideValue("SubOEE");
                }

                return 3 - (Availability_data / 100) - (Performance_data / 100) - (Quality_data / 100);
            }
        }
        
        /// <summary>
        /// Complement of OEE_data, so an OEE override also changes this value unless it has its own
        /// override.
        /// </summary>
        [Display(AutoGenerateField = false), DataMember]
        public double OEELoss_data
        {
            get
            {
                if (IsOverride("OEELoss_data"))
                {
                    return CalculateOverrideValue("OEELoss_data");
                }

                return 100 - OEE_data;
            }
        }
        
        [Display(AutoGenerateField = false), DataMember]
        public double AvailabilityLoss_data
        {
            get
            {
                if (IsOverride("AvailabilityLoss_data"))
                {
                    return CalculateOverrideValue("AvailabilityLoss_data");
                }

                return 100 - Availability_data;
            }
        }

        /// <summary>
        /// Performance shortfall expressed in points of net available time, so it can be added to
        /// AvailabilityLoss_data.
        /// </summary>
        [Display(AutoGenerateField = false), DataMember]
        public double PerformanceLoss_data
        {
            get
            {
                if (IsOverride("PerformanceLoss_data"))
                {
                    return CalculateOverrideValue("PerformanceLoss_data");
                }

                // The performance shortfall is weighted by the share of net available time that
                // production used, so the losses stack with availability loss toward 100. Without
                // net available time the loss is 0, as availability loss is then already 100.
                if ((ScheduledDuration_data - ExcludedDuration_data) <= 0)
                {
                    return 0;
                }

                // The weight always starts from production time. Microstop time is added when it
                // counts as performance loss, and reworked effective time is removed when rework
                // is not a quality loss.
                if (MicrostopAsPerformanceLoss && !ReworkAsQualityLoss)
                {
                    return ((100 - Performance_data) * ((ProductionTimeDuration_data + MicroStopDuration_data - ReworkedEffectiveTime_data) / (ScheduledDuration_data - ExcludedDuration_data)));
                }
                else if (MicrostopAsPerformanceLoss)
                {
                    return ((100 - Performance_data) * ((ProductionTimeDuration_data + MicroStopDuration_data) / (ScheduledDuration_data - ExcludedDuration_data)));
                }
                else if (!ReworkAsQualityLoss)
                {
                    return ((100 - Performance_data) * ((ProductionTimeDuration_data - ReworkedEffectiveTime_data) / (ScheduledDuration_data - ExcludedDuration_data)));
                }

                // Example with neither adjustment: (100 - 70) * 380 / 450 ≈ 25.3.
                return (100 - Performance_data) * (ProductionTimeDuration_data / (ScheduledDuration_data - ExcludedDuration_data));
            }
        }

        /// <summary>
        /// Remainder after the other two losses and OEE. It is floored at 0 but has no upper cap.
        /// </summary>
        [Display(AutoGenerateField = false), DataMember]
        public double QualityLoss_data
        {
            get
            {
                if (IsOverride("QualityLoss_data"))
                {
                    return CalculateOverrideValue("QualityLoss_data");
                }

                // Example: 100 - 25.3 - 15.6 - 49.2 ≈ 9.9, which is where the rounding of the
                // other figures ends up.
                var remainingLoss = (100 - PerformanceLoss_data - AvailabilityLoss_data - OEE_data);

                if (remainingLoss > 0)
                {
                    return remainingLoss;
                }

                return 0;
            }
        }


        /// <summary>
        /// Same product as OEE_data but built from the Total figures.
        /// </summary>
        [Display(AutoGenerateField = false), DataMember]
        public double OEETotal_data
        {
            get
            {
                if (IsOverride("OEETotal_data"))
                {
                    return CalculateOverrideValue("OEETotal_data");
                }

                return (AvailabilityTotal_data / 100) * (PerformanceTotal_data / 100) * (QualityTotal_data / 100) * 100;
            }
        }
        
        /// <summary>
        /// Measured against TotalDuration_data rather than net scheduled time.
        /// </summary>
        [Display(AutoGenerateField = false), DataMember]
        public double AvailabilityTotal_data
        {
            get
            {
                if (IsOverride("AvailabilityTotal_data"))
                {
                    return CalculateOverrideValue("AvailabilityTotal_data");
                }

                // TotalDuration_data - (TotalDuration_data - ScheduledDuration_data) reduces to
                // ScheduledDuration_data. Excluded time is not removed and microstops are never
                // added back. Example: (480 - 40 - 20 - 10) / 600 * 100 ≈ 68.3.
                double percentage = (TotalDuration_data > 0) ? ((TotalDuration_data - (TotalDuration_data - ScheduledDuration_data) - StopDuration_data - SetupStopDuration_data - NoWorkTimeStopDuration_data) / TotalDuration_data) * 100 : 0;

                if (percentage > 100)
                {
                    percentage = 100;
                }
                if (percentage < 0)
                {
                    percentage = 0;
                }

                return percentage;
            }
        }
        

        /// <summary>
        /// Unit-based only: it ignores both flags and rework and uses the scheduled, not the total,
        /// produced units.
        /// </summary>
        [Display(AutoGenerateField = false), DataMember]
        public double PerformanceTotal_data
        {
            get
            {
                if (IsOverride("PerformanceTotal_data"))
                {
                    return CalculateOverrideValue("PerformanceTotal_data");
                }

                // Example: 150 / 200 * 100 = 75. When OptimalProducedUnits_data is 0 or less, or
                // production reaches the optimum, the result is 100.
                double percentage = OptimalProducedUnits_data > 0 ? (OptimalProducedUnits_data > ProducedUnits_Scheduled_data ? ProducedUnits_Scheduled_data / OptimalProducedUnits_data * 100 : 100) : 100;

                if(percentage > 100)
                {
                    percentage = 100;
                }
                if(percentage < 0)
                {
                    percentage = 0;
                }

                return percentage;
            }
        }
        

        /// <summary>
        /// Uses the total unit counts with scrap only, and no rework deduction.
        /// </summary>
        [Display(AutoGenerateField = false), DataMember]
        public double QualityTotal_data
        {
            get
            {
                if (IsOverride("QualityTotal_data"))
                {
                    return CalculateOverrideValue("QualityTotal_data");
                }

                // Example: (300 - 30) / 300 * 100 = 90. More scrap than produced units gives 0,
                // and zero produced units gives 100.
                double percentage = ((ProducedUnits_Total_data - ScrappedUnits_Total_data) >= 0 ? ((ProducedUnits_Total_data) > 0 ? (ProducedUnits_Total_data - ScrappedUnits_Total_data) / ProducedUnits_Total_data * 100 : 100) : 0);

                if (percentage > 100)
                {
                    percentage = 100;
                }
                if (percentage < 0)
                {
                    percentage = 0;
                }

                return percentage;
            }
        }
        
        private double SubOEETotal
        {
            get
            {
                if (IsOverride("SubOEETotal"))
                {
                    return CalculateOverrideValue("SubOEETotal");
                }

                return 3 - (AvailabilityTotal_data / 100) - (PerformanceTotal_data / 100) - (QualityTotal_data / 100);
            }
        }
    }
}
