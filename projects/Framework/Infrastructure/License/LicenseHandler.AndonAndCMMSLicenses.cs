/*
 * Turns one dynamically typed license record into an Andon or CMMS license object; both read the
 * same fields in the same order.
 */
using Library.DataProxy;
using Library.DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    public sealed partial class LicenseHandler : ILicenseHandler
    {
        private RSAndonLicense BuildRSAndonLicense(dynamic license)
        {
            // Members of the dynamic record bind at run time, so a record missing Installation or
            // any field here fails only when this line runs.
            return new RSAndonLicense(license.Installation.InstallationID, license.CreateDate, license.ExpireDate, license.AgreementNumber, license.Name, license.Description, license.Summary, GetFeatures(license));
        }

        private RSCMMSLicense BuildRSCMMSLicense(dynamic license)
        {
            return new RSCMMSLicense(license.Installation.InstallationID, license.CreateDate, license.ExpireDate, license.AgreementNumber, license.Name, license.Description, license.Summary, GetFeatures(license));
        }
    }
}
