using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.Logic;

namespace Library.DataProxy.Model
{
    /// <summary>
    /// The purpose of this service is to ensure that all items in production planning are "verified", meaning that they do not conflict with each other (items may not be verified if a user attempts to set items that do conflict,
    /// if corrupted data gets loaded from the database or if we've made a mistake with the RSDataServiceClient.)
    /// 
    /// ---SOME TERMINOLOGY---
    /// 
    /// Production events - This naming style indicates that a variable contains instances of ProductionEvent.
    /// 
    /// ---KEY METHODS---
    /// 
    /// StopMaintenanceOnProducingUnit - Corrects the enabled categorized stops of a unit, then looks over all stop events (and, if enabled, cycle events) of the unit. Determines which stops start at the same time,
    /// which stops overlap and which stops lie inside cycles, and attempts to correct them until no changes remain.
    /// </summary>
    public partial class StopVerificationService
    {
        private void StopMaintenanceOnProducingUnit(dynamic unit)
        {
            CorrectInvalidStopsOnProducingUnit(unit);
            // If correcting the categorized stops used up all remaining changes, the event scan is
            // skipped entirely.
            if (changesRemaining <= 0)
                return;

            List<ProductionEvent> stopEvents = GetStopProductionEvents(unit);

            // Only add cycle events when cycle signal stop handling is enabled
            if (!unit.DisableCycleSignalStopHandling)
            {
                // Cycle events are appended to the same list, so stops and cycles are sorted and
                // compared together.
                GetCycleProductionEvents(unit, stopEvents);
            }

            // Sort by start time and type and length. (longer length should come first)
            stopEvents = stopEvents.OrderBy(e => e.StartTime).ThenBy(e => e.Type).ThenByDescending(e => e.EndTime - e.StartTime).ToList();

            Log($"Processing {stopEvents.Count} events for unit {unit.Name}");

            // Check all events, minus the last one (as it does not overlap anything)
            for (var i = 0; i+1 < stopEvents.Count; i++)
            {
                var ev = stopEvents[i];
                var nextEvent = stopEvents[i + 1];

                var nextEventStartTime = nextEvent.StartTime;

                if (IsCategorizedStop(ev))
                {
                    // If an item has been adjusted so that they START at the same time, take appropriate action
                    if (nextEventStartTime == ev.StartTime)
                    {
                        HandleSameStart(unit, ev, nextEvent);
                    }
                    // If item is overlapping
                    else
                    {
                        if (nextEventStartTime < ev.EndTime) // the next item's start time lies before the current item's end time
                        {
                            HandleOverlapping(unit, ev, nextEvent, nextEventStartTime);
                        }
                    }
                }
                else if (nextEventStartTime < ev.EndTime && WorkTimeIsOngoingAndNoSetupCycles(ev, unit))
                {
                    HandleStopsWithinCycle(stopEvents, i, ev);
                }

                // changesRemaining is shared with the correction step, so once it reaches zero the
                // remaining pairs are left for a later pass rather than processed here.
                if (changesRemaining <= 0)
                    return;
            }
        }

        private void CorrectInvalidStopsOnProducingUnit(dynamic unit)
        {
            // Get the categorized stops of the unit
            var stops = (RSReferenceCollectionBase)unit.CategorizedStops;
            // ToList takes a snapshot of the enabled stops before correcting them, so corrections
            // that alter the collection do not disturb the enumeration.
            foreach (var stop in (from x in stops where !x.Disabled select x).ToList())
            {
                if (changesRemaining <= 0)
                    return;

                TryCorrectInvalidStopDuringMaintenance(stop);
            }
        }
    }
}
