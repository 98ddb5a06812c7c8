namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    // The license kinds that carry no terms beyond the common ones; the license handler keeps one
    // of each.
    public interface IRSActLicense : ILicenseBase
    {
    }

    public interface IRSWebLicense : ILicenseBase
    {
    }

    public interface IRSCustomLicense : ILicenseBase
    {
    }

    public interface IRSAndonLicense : ILicenseBase
    {
    }
}
