using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    /// <summary>Manages license information used in the client framework</summary>
    public sealed partial class LicenseHandler : ILicenseHandler
    {
        /// <summary>Gets a list of features available to a system based on the license GUIDs present in the license</summary>
        /// <param name="license">The license object</param>
        /// <returns>The features associated with the license GUID</returns>
        private List<Guid> GetFeatures(dynamic license) { return ((IEnumerable<dynamic>)license.EnablesProductFeatures).Select(x => x.ID).Cast<Guid>().ToList(); }

        /// <summary>Builds the RSOEE-Track license that is stored and used during the execution of the framework</summary>
        /// <param name="license">The license used to create the object</param>
        /// <returns>The license object</returns>
        private RSOEETrackLicense BuildRSOEETrackLicense(dynamic license)
        {
            // Every member is read through dynamic binding, so a missing or misnamed property on
            // the record fails only at run time, with a RuntimeBinderException. The feature list
            // is built before the constructor runs, so a feature ID that cannot be cast to Guid
            // throws an InvalidCastException and no licence object is created.
            return new RSOEETrackLicense(license.Installation.InstallationID, license.CreateDate, license.ExpireDate, license.AgreementNumber, license.Name, license.Description, license.Summary, GetFeatures(license), license.AvailableMeasurePoints, license.DataHistoryDays);
        }
    }
}
