/*
 * Trims categorized stops that overlap the end of a cycle event by scanning every later event in
 * the combined list. A stop that lies wholly before the cycle's end is deleted, and one that
 * starts before it but ends after has its start moved to that end. Each change is saved at once
 * and decrements the shared changesRemaining counter.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Generic;
using Common.Interfaces;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
        private void HandleStopsWithinCycle(List<ProductionEvent> combinedEvents, int index, ProductionEvent currentCycleEvent)
        {
            Log($"Processing cycle at {currentCycleEvent.StartTime}");

            // Check subsequent events for stops within cycle
            for (int i = 1; index + i < combinedEvents.Count; i++)
            {
                // The scan begins one past index, so the caller must pass the cycle's own
                // position.
                var nextEvent = combinedEvents[index + i];
                if (IsCategorizedStop(nextEvent))
                {
                    // If entire stop is within cycle, delete it
                    if (nextEvent.StartTime < currentCycleEvent.EndTime &&
                        nextEvent.EndTime <= currentCycleEvent.EndTime)
                    {
                        // For a cycle ending 10:00, a stop 9:50–9:58 lands here, while 9:50–10:05
                        // takes the next branch.
                        Log("Found stop completely within cycle - removing");
                        var stop = nextEvent.Item;
                        DeleteStop(stop);
                        dataModel.Save(stop);
                        changesRemaining--;
                    }
                    // If stop starts within cycle, adjust start time
                    else if (nextEvent.StartTime < currentCycleEvent.EndTime)
                    {
                        // Stops starting at or after the cycle's end match neither branch and stay
                        // unchanged.
                        Log("Found stop partially within cycle - adjusting start time");
                        var stop = nextEvent.Item;
                        ChangeStartTime(stop, currentCycleEvent.EndTime);
                        dataModel.Save(stop);
                        changesRemaining--;
                    }
                }
            }
        }
    }
}
