/*
 * Resolves two production events that begin at the same moment by deleting or shortening the
 * stored stop behind the current event. Exact same-type duplicates go to HandleDuplicatedStops;
 * otherwise the current stop is deleted when the next event is a categorized stop or when work
 * time is ongoing, or else it is clipped at the next stop's start. Each change is saved through
 * dataModel and lowers the shared changesRemaining counter.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
        void HandleSameStart(dynamic unit, ProductionEvent currentEvent, ProductionEvent nextEvent)
        {
            if (IsSameType(currentEvent, nextEvent)
                && currentEvent.StartTime == nextEvent.StartTime
                && currentEvent.EndTime == nextEvent.EndTime)
            {
                HandleDuplicatedStops(currentEvent, nextEvent);
                // Returning here keeps a duplicate pair from also going through the overlap
                // handling below.
                return;
            }

            if (IsCategorizedStop(nextEvent))
            {
                Log(string.Format("Found overlapping categorized stops at {0}, removing the longest of the two", currentEvent.StartTime));

                dynamic stopUnderInvestigation = currentEvent.Item;
                DeleteStop(stopUnderInvestigation);
                dataModel.Save(stopUnderInvestigation);
                changesRemaining--;
            }
            else if (WorkTimeIsOngoing(currentEvent, unit))
            {
                Log(string.Format("Found stop overlapping cycle at {0}", currentEvent.StartTime));

                // should never overlap work time
                dynamic stopUnderInvestigation = currentEvent.Item;
                DeleteStop(stopUnderInvestigation);
                dataModel.Save(stopUnderInvestigation);
                changesRemaining--;
            }
            else
            {
                // check so the previous stop doesn't continue past the start of the next stop
                dynamic next = GetNextStop(currentEvent, unit);

                // A null next stop leaves the event unchanged. If the current stop ends at minute
                // 30 and the next stop starts at minute 20, the end becomes minute 20.
                if (next != null && next.IntervalStart < currentEvent.EndTime)
                {
                    Log("Adjusting end time due to next stop overlap");

                    // change end time of previous stop
                    dynamic stopToCorrect = currentEvent.Item;
                    ChangeEndTime(stopToCorrect, next.IntervalStart);
                    dataModel.Save(stopToCorrect);
                    changesRemaining--;
                }
            }
        }
    }
}
