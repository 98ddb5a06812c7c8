/*
 * Builds typed RSWoodEditionLicense and RSMonitorIntegrationLicense objects from a dynamic
 * license, reading the same members in the same order and taking features from GetFeatures. Member
 * names are bound at runtime, not checked when compiling.
 */
using ALNEVIO.RSProduction.Framework;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License {
	public sealed partial class LicenseHandler : ILicenseHandler {
		RSWoodEditionLicense BuildRSWoodEditionLicense(dynamic license) {
			// Because the arguments are dynamic, the constructor overload is chosen at runtime, so
			// argument order must match its parameters.
			var licenseDynamic = new RSWoodEditionLicense(
				license.Installation.InstallationID,
				license.CreateDate,
				license.ExpireDate,
				license.AgreementNumber,
				license.Name,
				license.Description,
				license.Summary,
				GetFeatures(license)
			);
			return licenseDynamic;
		}

		RSMonitorIntegrationLicense BuildRSMonitorIntegrationLicense(dynamic license) {
			var licenseDynamic = new RSMonitorIntegrationLicense(
				license.Installation.InstallationID,
				license.CreateDate,
				license.ExpireDate,
				license.AgreementNumber,
				license.Name,
				license.Description,
				license.Summary,
				GetFeatures(license)
			);
			return licenseDynamic;
		}
	}
}
