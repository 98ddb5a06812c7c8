/*
 * Holds computed OEE figures for one item. The scalar totals, counts and durations are doubles,
 * except the four stop counts, which are longs. Two collections sit beside them: a list of
 * production units and a dictionary of work times keyed by Guid. The region labels mark only the
 * two collections as mergeable and the scalars as not merged.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
  public class CalculatedOEEDataItem
  {
    #region General DataValues --> are not merged because only scalars
    public double ProducedUnits_Scheduled_data { get; set; }
    public double UsedEffectiveTime_data { get; set; }
    public double ScrappedEffectiveTime_data { get; set; }
    public double ReworkedEffectiveTime_data { get; set; }
    public double Cycles_Total_data { get; set; }
    public double Cycles_Scheduled_data { get; set; }
    public double ProducedUnits_Total_data { get; set; }
    public double ScrappedUnits_Scheduled_data { get; set; }
    public double ScrappedUnits_Total_data { get; set; }
    public double ReworkedUnits_Scheduled_data { get; set; }
    public double GoalValueTimeFactor_data { get; set; }
    public double ReworkedUnits_Total_data { get; set; }
    public double TotalDuration_data { get; set; }
    public double ScheduledDuration_data { get; set; }
    public double BreakDuration_data { get; set; }
    public double ExcludedDuration_data { get; set; }
    /// <summary>
    /// Stop counts are whole numbers, so they use long, while the durations and unit figures next
    /// to them stay double.
    /// </summary>
    public long NumberOfProductionStops_data { get; set; }
    public long NumberOfMicroStops_data { get; set; }
    public long NumberOfSetupStops_data { get; set; }
    public long NumberOfNoWorkTimeStops_data { get; set; }
    public double StopDuration_data { get; set; }
    public double MicroStopDuration_data { get; set; }
    public double SetupStopDuration_data { get; set; }
    public double NoWorkTimeStopDuration_data { get; set; }
    public double ProducedUnitsGoalValue_data { get; set; }
    public double ProducedUnitsMaxValue_data { get; set; }
    public double OptimalProducedUnits_data { get; set; }
    public double OptimalProducedUnitsNoMicroStop_data { get; set; }
    public double LongestCycleTime_data { get; set; }
    public double OptimalCycleTime_data { get; set; }
    public double LongestMeasuredCycleTime_data { get; set; }
    public double ShortestMeasuredCycleTime_data { get; set; }
    public double AssignedTime_data { get; set; }
    #endregion

    #region Lists of single items which can be merged
    /// <summary>
    /// Initialized inline, so a new item starts with empty collections instead of null. Both are
    /// public fields, so callers can still replace them.
    /// </summary>
    public List<CalculatedProductionUnit> ProductionUnits = new List<CalculatedProductionUnit>();
    /// <summary>
    /// Keyed by Guid, so each work time appears once; calling Add with a Guid already present
    /// throws ArgumentException.
    /// </summary>
    public Dictionary<Guid,CalculatedWorkTime> WorkTimes = new Dictionary<Guid, CalculatedWorkTime>();
    #endregion
  }
}
