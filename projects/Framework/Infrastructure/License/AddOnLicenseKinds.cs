namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    // The add-on license kinds the license handler keeps one of each (CMMS, wood edition, monitor
    // integration); they carry no terms beyond the common ones.
    public interface IRSCMMSLicense : ILicenseBase
    {
    }

    public interface IRSWoodEditionLicense : ILicenseBase
    {
    }

    public interface IRSMonitorIntegrationLicense : ILicenseBase
    {
    }
}
