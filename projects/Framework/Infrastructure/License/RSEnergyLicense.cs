/*
 * Adds three values to the shared LicenseBase data: a measure point count, a history length in
 * days and an API key string. Each is set once in the constructor, after the base constructor has
 * run, and is exposed through a get-only property.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    internal sealed class RSEnergyLicense : LicenseBase, IRSEnergyLicense
    {
        public RSEnergyLicense(Int64 installation, DateTime? createDate, DateTime? expireDate, string agreementNumber, string name, string description, string summary, List<Guid> enabledProductFeatures, Int64 availableMeasurePoints, Int64 dataHistoryDays, string apiKey)
            : base(installation, createDate, expireDate, agreementNumber, name, description, summary, enabledProductFeatures)
        {
            AvailableMeasurePoints = availableMeasurePoints;
            DataHistoryDays = dataHistoryDays;
            APIKey = apiKey;
        }

        public Int64 AvailableMeasurePoints { get; }
        public Int64 DataHistoryDays { get; }
        public string APIKey { get; }
    }
}
