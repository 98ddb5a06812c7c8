namespace ALNEVIO.RSProduction.Data.Client.Model
{
  /// <summary>
  /// Unit counts calculated for one work time or production unit; the calculator scales and adds
  /// them per interval. Data items, so an OEE data item can list them in a reference collection.
  /// </summary>
  public class CalculatedUnitItem : ALNEVIO.RSProduction.Framework.Data.Model.RSProxyItem
  {
    public double OptimalProducedUnits_data { get; set; }
    public double ProducedUnits_Scheduled_data { get; set; }
    public double ProducedUnits_Total_data { get; set; }
    public double ProducedUnitsGoalValue_data { get; set; }
    public double ProducedUnitsMaxValue_data { get; set; }
    public double ReworkedUnits_Scheduled_data { get; set; }
    public double ReworkedUnits_Total_data { get; set; }
    public double ScrappedUnits_Scheduled_data { get; set; }
    public double ScrappedUnits_Total_data { get; set; }
  }
}
