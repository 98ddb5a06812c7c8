namespace ALNEVIO.RSProduction.Data.Client.Model
{
  /// <summary>
  /// Unit counts calculated for one production unit at one station.
  /// </summary>
  public class CalculatedProductionUnit : CalculatedUnitItem
  {
    public dynamic ProductionUnit { get; set; }
    public dynamic Station { get; set; }
  }
}
