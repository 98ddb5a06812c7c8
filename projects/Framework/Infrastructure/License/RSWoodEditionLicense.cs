/*
 * Adds no members: it implements IRSWoodEditionLicense, and its constructor forwards all license
 * data to LicenseBase, from the installation number and dates to the enabled feature GUIDs.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    internal sealed class RSWoodEditionLicense : LicenseBase, IRSWoodEditionLicense
    {
        public RSWoodEditionLicense(Int64 installation, DateTime? createDate, DateTime? expireDate, string agreementNumber, string name, string description, string summary, List<Guid> enabledProductFeatures)
            : base(installation, createDate, expireDate, agreementNumber, name, description, summary, enabledProductFeatures)
        {

        }
    }
}
