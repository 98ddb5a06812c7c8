/*
 * Reads stop and scheduled durations for a producing unit over a time window by fetching an OEE
 * data item and turning its seconds value into a TimeSpan.
 */
namespace ALNEVIO.RSProduction.Framework.Model
{
    using Data.Model;
    using System;

    public partial class DataExtractor : IDataExtractor
    {
        public TimeSpan GetStopTime(IRSProxyItem producingUnit, IDataModel model, DateTime startTime, DateTime endTime)
        {
            var result = ALNEVIO.RSProduction.Data.Client.Model.RSOEEDataItem.GetRSOEEDataItem(producingUnit, startTime, endTime, false, false);

            // The duration field is taken as seconds, so 90 becomes 00:01:30.
            return TimeSpan.FromSeconds(result.StopDuration_data);
        }

        public TimeSpan GetScheduledTime(IRSProxyItem producingUnit, IDataModel model, DateTime startTime, DateTime endTime)
        {
            // Each method makes its own GetRSOEEDataItem call with the same arguments, so getting
            // both durations calls it twice.
            var result = ALNEVIO.RSProduction.Data.Client.Model.RSOEEDataItem.GetRSOEEDataItem(producingUnit, startTime, endTime, false, false);

            return TimeSpan.FromSeconds(result.ScheduledDuration_data);
        }
    }
}
