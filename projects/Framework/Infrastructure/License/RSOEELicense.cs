/*
 * License record that adds two read-only limits, measure points and data history days, to the
 * shared license data handled by the base class.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    internal sealed class RSOEELicense : LicenseBase, IRSOEELicense
    {
        public RSOEELicense(long installation, DateTime? createDate, DateTime? expireDate, string agreementNumber, string name, string description, string summary, List<Guid> enabledProductFeatures, long availableMeasurePoints, long dataHistoryDays) : base(installation, createDate, expireDate, agreementNumber, name, description, summary, enabledProductFeatures)
        {
            // Both limits are stored as given with no range check, so zero or negative values pass
            // through unchanged.
            AvailableMeasurePoints = availableMeasurePoints;
            DataHistoryDays = dataHistoryDays;
        }

        /// <summary>
        /// Holds the aviable measure points
        /// </summary>
        public long AvailableMeasurePoints { get; }

        /// <summary>
        /// Holds the data history days
        /// </summary>
        public long DataHistoryDays { get; }
    }
}
