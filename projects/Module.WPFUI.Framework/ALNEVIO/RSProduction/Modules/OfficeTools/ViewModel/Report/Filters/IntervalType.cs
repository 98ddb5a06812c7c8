/*
 * Interval granularities from Hour (0) to Quarter (4), plus Automatic (5).
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public enum IntervalType
    {
        Hour = 0,
        Day = 1,
        Week = 2,
        Month = 3,
        Quarter = 4,
        Automatic = 5
    }
}
