/*
 * Extends the shared LicenseBase data with a measure point count and a history length in days.
 * Both are set once in the constructor and are read-only afterwards. The parameters are declared
 * as long, which is the same type the other license classes spell Int64.
 */
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    using System;

    internal sealed class RSOEEPulseLicense : LicenseBase, IRSOEEPulseLicense
    {
        public RSOEEPulseLicense(
            long installation,
            DateTime? createDate,
            DateTime? expireDate,
            string agreementNumber,
            string name,
            string description,
            string summary,
            List<Guid> enabledProductFeatures,
            long availableMeasurePoints,
            long dataHistoryDays)
            : base(installation, createDate, expireDate, agreementNumber, name, description, summary, enabledProductFeatures)
        {
            this.AvailableMeasurePoints = availableMeasurePoints;
            this.DataHistoryDays = dataHistoryDays;
        }

        public long AvailableMeasurePoints { get; }

        public long DataHistoryDays { get; }
    }
}
