/*
 * A sealed license for IRSMonitorIntegrationLicense that holds nothing beyond LicenseBase; its
 * constructor forwards the installation, dates, agreement number, texts and enabled feature GUIDs
 * as given.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    internal sealed class RSMonitorIntegrationLicense : LicenseBase, IRSMonitorIntegrationLicense
    {
        public RSMonitorIntegrationLicense(Int64 installation, DateTime? createDate, DateTime? expireDate, string agreementNumber, string name, string description, string summary, List<Guid> enabledProductFeatures)
            : base(installation, createDate, expireDate, agreementNumber, name, description, summary, enabledProductFeatures)
        {

        }
    }
}
