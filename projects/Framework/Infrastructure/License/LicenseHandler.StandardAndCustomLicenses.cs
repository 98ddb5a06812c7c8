/*
 * Turns a dynamically typed license record into either a standard-support or a custom license
 * object, copying the same installation, date, agreement and text fields into each and taking the
 * feature list from GetFeatures.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Microsoft.Practices.Unity;
using Prism.Regions;
using System.Windows;
using System.IO.Compression;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    /// <summary>
    /// The main class used to handle operations for license verification and update.
    /// </summary>
    public sealed partial class LicenseHandler : ILicenseHandler
    {
        #region primary methods

        private RSStandardSupportLicense BuildStandardLicense(dynamic license)
        {
            // Members are bound at run time, so a missing field or a null Installation fails here
            // rather than at compile time; only this variant also passes Tickets.
            return new RSStandardSupportLicense(license.Installation.InstallationID,
                                             license.CreateDate, license.ExpireDate, license.AgreementNumber, 
                                             license.Name, license.Description, license.Summary, 
                                             GetFeatures(license), license.Tickets);
        }

        private RSCustomLicense BuildCustomLicense(dynamic license)
        {
            // Same field order as the standard build, minus Tickets.
            return new RSCustomLicense(license.Installation.InstallationID,
                                             license.CreateDate, license.ExpireDate, license.AgreementNumber,
                                             license.Name, license.Description, license.Summary,
                                             GetFeatures(license));
        }

        #endregion
    }
}
