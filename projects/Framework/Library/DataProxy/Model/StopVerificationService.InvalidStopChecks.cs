/*
 * Decides, from a stop's interval bounds, whether to disable the stop or only correct its end,
 * with both checks using the same future-timestamp test.
 */
namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
        private static bool ShouldDisableStop(dynamic stop)
        {
            if (stop.IntervalStart == null)
            {
                return true;
            }

            if (IsTimestampUnreasonablyInFuture(stop.IntervalStart))
            {
                return true;
            }

            // A null end counts as an open interval and is allowed; a zero-length interval, with
            // start equal to end, also disables the stop.
            if (stop.IntervalEnd != null && stop.IntervalStart >= stop.IntervalEnd)
            {
                return true;
            }

            return false;
        }

        private static bool ShouldCorrectIntervalEndToNow(dynamic stop)
        {
            return stop.IntervalEnd != null && IsTimestampUnreasonablyInFuture(stop.IntervalEnd);
        }
    }
}
