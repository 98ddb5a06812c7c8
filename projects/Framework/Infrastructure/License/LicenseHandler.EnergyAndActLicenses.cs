/*
 * Turns dynamically typed license data into energy or act license objects, passing each field
 * positionally to the matching constructor and taking the installation ID from the nested
 * Installation object and the feature list from GetFeatures.
 */
using System;
using System.Net.Http;
using Exception = System.Exception;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License {
    public sealed partial class LicenseHandler : ILicenseHandler
    {
        private RSEnergyLicense BuildRSEnergyLicense(dynamic license) {
            
            // Members are bound at run time, so a missing field or null Installation fails only
            // when this runs.
            return new RSEnergyLicense(
                license.Installation.InstallationID,
                license.CreateDate,
                license.ExpireDate,
                license.AgreementNumber,
                license.Name,
                license.Description,
                license.Summary,
                GetFeatures(license),
                license.AvailableMeasurePoints,
                license.DataHistoryDays,
                license.APIKey
            );
        }

        private RSActLicense BuildRSActLicense(dynamic license) {
            
            // Same fields as the energy license, without measure points, history days or API key.
            return new RSActLicense(
                license.Installation.InstallationID,
                license.CreateDate,
                license.ExpireDate,
                license.AgreementNumber,
                license.Name,
                license.Description,
                license.Summary,
                GetFeatures(license)
            );
        }
    }
}
