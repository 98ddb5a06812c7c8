/*
 * Holds the OEE calculator's figures for one work time: durations in seconds and stop counts,
 * alongside the unit counts it inherits. Production time is not stored but worked out from the
 * durations when read.
 */
namespace ALNEVIO.RSProduction.Data.Client.Model
{
  /// <summary>
  /// Figures calculated for one work time; its production time is counted as in RSOEEDataItem.
  /// </summary>
  public class CalculatedWorkTime : CalculatedUnitItem
  {
    public dynamic WorkTime { get; set; }
    public double TotalDuration_data { get; set; }
    public double ScheduledDuration_data { get; set; }
    public double BreakDuration_data { get; set; }
    public double ExcludedDuration_data { get; set; }
    public long NumberOfProductionStops_data { get; set; }
    public long NumberOfMicroStops_data { get; set; }
    public long NumberOfSetupStops_data { get; set; }
    public long NumberOfNoWorkTimeStops_data { get; set; }
    public double StopDuration_data { get; set; }
    public double SetupStopDuration_data { get; set; }
    public double NoWorkTimeStopDuration_data { get; set; }

    /// <summary>
    /// For example, scheduled 3600, excluded 300, stops 400, setup 200 and no-work-time 100 give
    /// 2600. Break time is not subtracted, and the result goes negative when the deductions exceed
    /// scheduled time.
    /// </summary>
    public double ProductionTimeDuration_data
    {
      get { return ScheduledDuration_data - (ExcludedDuration_data + StopDuration_data + SetupStopDuration_data + NoWorkTimeStopDuration_data); }
    }
  }
}
