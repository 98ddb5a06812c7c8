using System;


namespace Library.DataProxy.Model
{
    /// <summary>
    /// This class contains the logic for making sure all the stops in the 
    /// currently selected unit do not overlap each other. If there are overlaps
    /// the code will adjust the stops until all the unit has no overlapping stops.
    /// </summary>
    public partial class StopVerificationService
    {
        /// <summary>
        /// Three checks in priority order, and at most one adjustment per call: a categorized next
        /// stop wins, then ongoing work time, then a next stop found through the unit. Each
        /// adjustment saves and spends one unit of changesRemaining.
        /// </summary>
        private void HandleOverlapping(dynamic unit, ProductionEvent currentEvent, ProductionEvent nextEvent, DateTime nextEventStart)
        {
            // this event is a Stop
            if (IsCategorizedStop(nextEvent))
            {
                // closing extra stop with current one
                Log("Found overlapping stops - adjusting end time");
                var stop = currentEvent.Item;
                ChangeEndTime(stop, nextEventStart);

                dataModel.Save(stop);
                // The budget decrement comes only after the save.
                changesRemaining--;

                return;
            }


            // the current stop runs while worktime is ongoing
            if (WorkTimeIsOngoing(currentEvent, unit))
            {
                // Ongoing work time that has setup cycles leaves the stop as it is and consumes no
                // budget.
                if (!WorkTimeIsOngoingAndNoSetupCycles(currentEvent, unit))
                {
                    return;
                }

                // worktime found - overlapping - adjust end time
                Log("Found stop overlapping with worktime - adjusting end time");
                var stop = currentEvent.Item;
                ChangeEndTime(stop, nextEventStart);

                dataModel.Save(stop);
                changesRemaining--;

                return;
            }

            // the next stop starts before the current one ends
            var nextStop = GetNextStop(currentEvent, unit);
            // A next stop that starts exactly at the current end time is not an overlap.
            if (nextStop != null && nextStop.IntervalStart < currentEvent.EndTime)
            {
                Log("Found stop overlapping with next stop - adjusting end time");
                var stop = currentEvent.Item;
                ChangeEndTime(stop, nextStop.IntervalStart);

                dataModel.Save(stop);
                changesRemaining--;
            }
        }
    }
}
