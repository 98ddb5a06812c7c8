/*
 * Builds the removal message for a disabled stop, picking one of three reasons from its
 * IntervalStart and tagging it with the stop's id.
 */
using System;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
        /// <summary>
        /// Because stop is dynamic, IntervalStart is resolved at runtime, so an object without that
        /// member throws rather than failing to compile.
        /// </summary>
        private static string GetStopDisableReason(dynamic stop, Guid stopId)
        {
            if ((stop.IntervalStart == null))
            {
                return string.Format("Stop is invalid, removing it {0}", stopId);
            }
            else
            {
                if (IsTimestampUnreasonablyInFuture(stop.IntervalStart))
                {
                    return string.Format("Stop has IntervalStart unreasonably in the future, removing it {0}", stopId);
                }
                else
                {
                    // Negative duration is reported by elimination and is never tested here.
                    return string.Format("Stop has negative duration, removing it {0}", stopId);
                }
            }
        }
    }
}
