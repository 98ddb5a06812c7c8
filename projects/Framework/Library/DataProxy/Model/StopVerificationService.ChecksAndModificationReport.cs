using System;
using System.Linq;
using System.Text;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace Library.DataProxy.Model
{
    /// <summary>
    /// Provides analysis and reporting for stop modifications, including what was changed and comparisons
    /// with cycle timestamps and changed stops.
    /// </summary>
    public partial class StopVerificationService
    {
        /// <summary>
        /// Checks if a cycle has valid timestamp data for verification.
        /// </summary>
        private static bool IsValidCycleForStopVerification(dynamic cycle)
        {
            // Both stamps must be present and ordered, so a zero-length cycle with TimeStamp equal
            // to LastTimeStamp still passes. The comparisons are bound at runtime, so the null
            // checks have to come first.
            return cycle.TimeStamp != null && 
                   cycle.LastTimeStamp != null &&
                   cycle.TimeStamp <= cycle.LastTimeStamp &&
                   !IsTimestampUnreasonablyInFuture(cycle.TimeStamp) &&
                   !IsTimestampUnreasonablyInFuture(cycle.LastTimeStamp);
        }

        /// <summary>
        /// Checks if a timestamp is unreasonably far in the future.
        /// </summary>
        private static bool IsTimestampUnreasonablyInFuture(DateTime timestamp)
        {
            // The limit moves with RSDateTime.Now. With a threshold of one hour at 10:00, 10:59
            // passes and 11:01 is rejected.
            return timestamp > RSDateTime.Now.Add(FutureDataThreshold);
        }

        /// <summary>
        /// Checks if a stop event has a meaningful StopReason value.
        /// </summary>
        private static bool HasStopReason(ProductionEvent ev)
        {
            // An event of Type 1 never counts as carrying a reason, whatever its Item holds. The
            // type check runs first, so Item is only read for other types.
            return ev.Type != 1 && 
                   ev.Item.StopReason != null;
        }

        /// <summary>
        /// Generates a formatted report string for a stop's modification data.
        /// </summary>
        private static string ReportStopModificationData(dynamic stop)
        {
            var sb = new StringBuilder();
            sb.Append($"Stop ID: {stop.ID}, ");
            sb.Append($"Start: {stop.IntervalStart}, ");
            sb.Append($"End: {stop.IntervalEnd}, ");
            // A missing StopReason or Station prints "None" rather than failing on a null Name.
            sb.Append($"StopReason: {(stop.StopReason != null ? stop.StopReason.Name : "None")}, ");
            sb.Append($"Station: {(stop.Station != null ? stop.Station.Name : "None")}, ");
            sb.Append($"Comment: {stop.Comment}");
            return sb.ToString();
        }
    }
}
