/*
 * Resolves a pair of stop events by removing exactly one of them: on every path the removed stop
 * goes through DeleteStop, is saved through dataModel, and changesRemaining drops by one. A stop
 * with a reason beats one without. When both have a reason, the current stop wins only if its
 * reason is flagged ExcludeFromSchedule or ExcludeFromOEE; otherwise the next stop is kept.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
        private void HandleDuplicatedStops(ProductionEvent currentEvent, ProductionEvent nextEvent)
        {
            Log($"Found duplicate stops at {currentEvent.StartTime}");

            bool currentStopHasReason = HasStopReason(currentEvent);
            bool nextStopHasReason = HasStopReason(nextEvent);

            if (currentStopHasReason && nextStopHasReason)
            {
                dynamic currentStop = currentEvent.Item;
                dynamic nextStop = nextEvent.Item;
                
                Log("Both stops have reasons - comparing priorities");
                
                // The null checks make a missing item or reason count as lower priority, so ties
                // go to the next stop. For example, a current reason with both flags false deletes
                // the current stop whatever the next stop's flags are.
                bool currentHasHigherPriority =
                    currentStop != null &&
                    currentStop.StopReason != null &&
                    (currentStop.StopReason.ExcludeFromSchedule || currentStop.StopReason.ExcludeFromOEE);

                if (currentHasHigherPriority)
                {
                    Log("Current stop has higher priority (ExcludeFromSchedule/ExcludeFromOEE)");
                    DeleteStop(nextStop);
                    dataModel.Save(nextStop);
                    changesRemaining--;
                }
                else
                {
                    Log("Next stop has higher or equal priority");
                    DeleteStop(currentStop);
                    dataModel.Save(currentStop);
                    changesRemaining--;
                }
            }
            else if (currentStopHasReason)
            {
                Log("Only current stop has reason - keeping it");
                dynamic nextStop = nextEvent.Item;
                DeleteStop(nextStop);
                dataModel.Save(nextStop);
                changesRemaining--;
            }
            else if (nextStopHasReason)
            {
                Log("Only next stop has reason - keeping it");
                dynamic currentStop = currentEvent.Item;
                DeleteStop(currentStop);
                dataModel.Save(currentStop);
                changesRemaining--;
            }
            else
            {
                // With no reason on either side, the next event is kept by default, as in the tie
                // rule above.
                Log("Neither stop has reason - keeping next stop");
                dynamic currentStop = currentEvent.Item;
                DeleteStop(currentStop);
                dataModel.Save(currentStop);
                changesRemaining--;
            }
        }
    }
}
