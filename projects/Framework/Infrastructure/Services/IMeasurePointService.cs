namespace ALNEVIO.RSProduction.Framework.Infrastructure.Services
{
    /// <summary>
    /// Tells which kinds of measure point a producing unit is, from the operator menus its
    /// configuration offers.
    /// </summary>
    public interface IMeasurePointService
    {
        bool GetIsOEEMeasurePoint(dynamic producingUnit);
        bool GetIsActMeasurePoint(dynamic producingUnit);
    }
}
