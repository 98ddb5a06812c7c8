/*
 * Checks a stop carried by a model event for three faults, in order: no start, a start at or after
 * its end, or a start unreasonably far in the future. For the last two, added events delete the
 * stop at once. Synced events first try to revert the change and delete only if that fails.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;



namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
        /// <summary>
        /// Returns true once the stop has been reverted or deleted. Returns false when
        /// ShouldDisableStop rejects it or no check applies.
        /// </summary>
        private bool TryDisableInvalidStopFromEvent(ModelEvent modelEvent, dynamic stop, dynamic eventSource)
        {
            if (!ShouldDisableStop(stop))
            {
                return false;
            }

            // A missing start is handled for every event kind, with deletion only after a failed
            // revert.
            if (stop.IntervalStart == null)
            {
                if (RevertInvalidStopChanges(modelEvent, stop))
                {
                    return true;
                }

                Log(string.Format("Stop is invalid, removing it {0}", stop.ID));
                DeleteStop(stop);
                return true;
            }

            // Checked only when an end exists; equal values also count as invalid, for example
            // 10:00 to 10:00.
            if (stop.IntervalEnd != null && stop.IntervalStart >= stop.IntervalEnd)
            {
                if (eventSource is ItemAddedSyncedEvent || eventSource is ItemAddedEvent)
                {
                    Log(string.Format("Stop is invalid, removing it {0}", stop.ID));
                    DeleteStop(stop);
                    return true;
                }
                else if (eventSource is ItemSyncedEvent)
                {
                    if (RevertInvalidStopChanges(modelEvent, stop))
                    {
                        return true;
                    }

                    Log(string.Format("Stop is invalid, removing it {0}", stop.ID));
                    DeleteStop(stop);
                    return true;
                }

                // Other event kinds leave the inverted interval in place and report it as
                // unhandled.
                return false;
            }

            // Reached only when a start exists and the interval is not inverted.
            if (IsTimestampUnreasonablyInFuture(stop.IntervalStart))
            {
                if (eventSource is ItemAddedSyncedEvent || eventSource is ItemAddedEvent)
                {
                    Log(string.Format("Stop has IntervalStart unreasonably in the future, removing it {0}", stop.ID));
                    DeleteStop(stop);
                    return true;
                }
                else if (eventSource is ItemSyncedEvent)
                {
                    if (RevertInvalidStopChanges(modelEvent, stop))
                    {
                        return true;
                    }

                    Log(string.Format("Stop has IntervalStart unreasonably in the future, removing it {0}", stop.ID));
                    DeleteStop(stop);
                    return true;
                }
            }

            // A future start under any other event kind also ends here, unhandled.
            return false;
        }
    }
}
