/*
 * Maps a dynamically typed license record onto the two OEE license types, passing the same fields
 * in the same order, with features taken from GetFeatures.
 */
#region

using Microsoft.Practices.Unity;

#endregion

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    public sealed partial class LicenseHandler : ILicenseHandler
    {
        private RSOEEPulseLicense BuildRSOEEPulseLicense(dynamic license)
        {
            // Members are bound at runtime, so a record lacking any member read here fails with a
            // RuntimeBinderException rather than at compile time.
            return new RSOEEPulseLicense(
                license.Installation.InstallationID, license.CreateDate, license.ExpireDate,
                license.AgreementNumber, license.Name, license.Description, license.Summary, GetFeatures(license),
                license.AvailableMeasurePoints, license.DataHistoryDays);
        }

        /// <summary>
        /// Mirrors the Pulse builder argument for argument; only the constructed type differs.
        /// </summary>
        private RSOEETeamLicense BuildRSOEETeamLicense(dynamic license)
        {
            return new RSOEETeamLicense(
                license.Installation.InstallationID, license.CreateDate, license.ExpireDate,
                license.AgreementNumber, license.Name, license.Description, license.Summary, GetFeatures(license),
                license.AvailableMeasurePoints, license.DataHistoryDays);
        }
    }
}
