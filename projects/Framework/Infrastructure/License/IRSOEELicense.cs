/*
 * Extends the base license contract with two read-only long values.
 */
namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    public interface IRSOEELicense : ILicenseBase
    {
        long AvailableMeasurePoints { get; }

        long DataHistoryDays { get; }
    }
}
