/*
 * LicenseBase receives the eight common arguments, and the constructor then stores the measure
 * point count and the history days in get-only properties. Neither value can change after
 * construction, and no range check is applied to either.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    internal sealed class RSOEETeamLicense : LicenseBase, IRSOEETeamLicense
    {
        public RSOEETeamLicense(Int64 installation,DateTime? createDate, DateTime? expireDate, string agreementNumber, string name, string description, string summary, List<Guid> enabledProductFeatures, Int64 availableMeasurePoints, Int64 dataHistoryDays)
            : base(installation, createDate, expireDate, agreementNumber, name, description, summary, enabledProductFeatures)
        {
            AvailableMeasurePoints = availableMeasurePoints;
            DataHistoryDays = dataHistoryDays;
        }

        public Int64 AvailableMeasurePoints { get; }
        public Int64 DataHistoryDays { get; }        
    }
}
