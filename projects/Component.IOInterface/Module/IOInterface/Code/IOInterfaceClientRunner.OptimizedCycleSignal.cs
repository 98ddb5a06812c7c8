/*
 * Processes a cycle-signal input event for a producing unit. When the parsed boolean differs from
 * the inverted flag, it either creates a new cycle record or adds the event count to the unit's
 * cached last cycle. If the configured setup-cycle count is reached inside a package during a
 * categorized stop, that package is split into setup and production parts. The method shares
 * per-unit caches (ongoingCategorizedStop, setupCyclesCache, lastCycleObjectCache) with other
 * members, ends the ongoing stop after counting, and hands a positive cycle time from
 * CalculateCycleTimeFromLastPackage to CalculateCycleTimes.
 */
using DataRepositoryShared;
using Library.Data;
using Library.DataProxy;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        private void ExecuteOptimizedCycleSignalAction(IOInterfaceInputTriggerEventArgs eventArgs, dynamic action, bool inverted)
        {
            bool triggerValue = false;

            // The event counts only when Data parses as a boolean unequal to inverted, so with
            // inverted true a false value triggers; a missing unit, null data or an unparsable
            // value is ignored without logging.
            if (action.ProducingUnit != null && eventArgs.Data != null && bool.TryParse(eventArgs.Data.ToString(), out triggerValue) && triggerValue != inverted)
            {
                // Packages with zero or negative event counts are dropped before any cache or
                // record is touched.
                if (eventArgs.NumberOfEvents <= 0)
                {
                    _environment.Log.Warning("NumberOfEvents is " + eventArgs.NumberOfEvents + " for " + action.ProducingUnit.Caption + ". Discarding.", "IOInterface");
                    return;
                }
                else if (eventArgs.LastTimeStamp < eventArgs.timeStamp)
                {
                    _environment.Log.Warning("LastTimeStamp (" + eventArgs.LastTimeStamp.ToString() + ") is before TimeStamp (" + eventArgs.timeStamp.ToString() + ") for " + action.ProducingUnit.Caption + ". Correcting.", "IOInterface");
                    // An end earlier than the start would make the package duration negative, and
                    // that duration is used below to split setup time, so the end is clamped to
                    // the start.
                    eventArgs.LastTimeStamp = eventArgs.timeStamp;
                }

                // Its result chooses between creating a new cycle record and extending the cached
                // last one.
                bool createNewCycle = RenewCachedItems(action.ProducingUnit, eventArgs);
                double cycleTimeInSeconds = CalculateCycleTimeFromLastPackage(action.ProducingUnit, eventArgs);
                bool countingSetupCycles = false;

                RSStopItem lastCategorization = ongoingCategorizedStop.ContainsKey(action.ProducingUnit.ID) ? ongoingCategorizedStop.GetItem(action.ProducingUnit.ID) : null;

                if (lastCategorization != null && !action.ProducingUnit.DisableCycleSignalStopHandling)
                {
                    // Setup counting applies only while a categorized stop is open and a positive
                    // setup count is cached for the unit. The stop's category must also be the
                    // unit's setup reason, or setup cycles must be counted on all stops.
                    if (lastCategorization != null && setupCyclesCache.GetItem(action.ProducingUnit.ID) > 0 &&
                        ((lastCategorization.Category != null && lastCategorization.Category == action.ProducingUnit.SetupStopReason) || action.ProducingUnit.SetupCyclesOnAllStops))
                    {
                        countingSetupCycles = true;
                    }
                }

                if (createNewCycle)
                {
                    dynamic newCycle = _model.CreateNew(RSEntityTypes.RSProducingUnitCycle);
                    newCycle.TimeStamp = eventArgs.timeStamp;
                    newCycle.LastTimeStamp = eventArgs.LastTimeStamp;
                    newCycle.ProducingUnit = action.ProducingUnit;
                    newCycle.Quantity = eventArgs.NumberOfEvents;
                    newCycle.DisableStopHandling = countingSetupCycles;
                    _environment.Model.Save(newCycle);
                    // Caching the record makes it the cycle that later packages extend.
                    lastCycleObjectCache.AddItem(action.ProducingUnit.ID, newCycle);
                    _environment.Log.Information("New created cycle package " + action.ProducingUnit.Caption);
                }
                else
                {
                    dynamic lastCycle = lastCycleObjectCache.GetItem(action.ProducingUnit.ID);

                    // Entered when this package pushes the cached quantity past the setup count,
                    // meaning setup finishes inside this package.
                    if (countingSetupCycles && lastCycle.Quantity + eventArgs.NumberOfEvents > setupCyclesCache.GetItem(action.ProducingUnit.ID))
                    {
                        // Example: a last quantity of 8, 5 events and a setup count of 10 give 3
                        // cycles after setup and 2 setup cycles in this package.
                        long cyclesAfterSetup = lastCycle.Quantity + eventArgs.NumberOfEvents - setupCyclesCache.GetItem(action.ProducingUnit.ID);
                        if (cyclesAfterSetup <= 0)
                        {
                            cyclesAfterSetup = 1;
                        }

                        long setupCyclesInPackage = eventArgs.NumberOfEvents - cyclesAfterSetup;
                        double setupDurationInSeconds = 0;

                        if (setupCyclesInPackage > 0)
                        {
                            // Package time is shared evenly per event: a 10 s package of 5 events
                            // with 2 setup cycles gives 4 s, so the setup cycle ends 4 s after the
                            // package start.
                            setupDurationInSeconds = (eventArgs.LastTimeStamp - eventArgs.timeStamp).TotalSeconds / eventArgs.NumberOfEvents * setupCyclesInPackage;
                            lastCycle.LastTimeStamp = eventArgs.timeStamp.AddSeconds(setupDurationInSeconds);
                            lastCycle.Quantity += setupCyclesInPackage;
                        }

                        dynamic productionCycle = _model.CreateNew(RSEntityTypes.RSProducingUnitCycle);
                        // The production cycle starts where the setup part ended and takes the
                        // remaining count.
                        productionCycle.TimeStamp = eventArgs.timeStamp.AddSeconds(setupDurationInSeconds);
                        productionCycle.LastTimeStamp = eventArgs.LastTimeStamp;
                        productionCycle.ProducingUnit = action.ProducingUnit;
                        productionCycle.Quantity = cyclesAfterSetup;
                        productionCycle.DisableStopHandling = false;
                        _environment.Model.Save(productionCycle);
                        // Clearing the flag lets the stop check below close the stop in this same
                        // call.
                        countingSetupCycles = false;
                        lastCycleObjectCache.AddItem(action.ProducingUnit.ID, productionCycle);
                        _environment.Log.Information("Setup stop ended " + action.ProducingUnit.Caption);
                    }
                    else
                    {
                        // The end only moves forward, so a package with an earlier end does not
                        // shorten the cycle.
                        if (eventArgs.LastTimeStamp > lastCycle.LastTimeStamp)
                        {
                            lastCycle.LastTimeStamp = eventArgs.LastTimeStamp;
                        }

                        lastCycle.Quantity += eventArgs.NumberOfEvents;
                    }

                    // On the split path this saves the setup-truncated cycle, which is unchanged
                    // if no setup cycles fell in the package.
                    _environment.Model.Save(lastCycle);
                }

                // Read after the branches so it is the new, production or extended cycle.
                dynamic lastCycleObject = lastCycleObjectCache.GetItem(action.ProducingUnit.ID);

                // The stop stays open while setup cycles are still being counted.
                if (!action.ProducingUnit.DisableCycleSignalStopHandling && lastCategorization != null && !countingSetupCycles)
                {
                    if (lastCategorization.CategorizedStop != null)
                    {
                        // The stop ends at the package's first event time.
                        lastCategorization.CategorizedStop.IntervalEnd = eventArgs.timeStamp;
                        _environment.Model.Save(lastCategorization);
                    }

                    ongoingCategorizedStop.RemoveItem(action.ProducingUnit.ID);
                    _environment.Log.Information("Stop ended " + action.ProducingUnit.Caption);
                }

                if (cycleTimeInSeconds > 0)
                {
                    CalculateCycleTimes(eventArgs, createNewCycle, cycleTimeInSeconds, lastCycleObject);
                }
            }
        }
    }
}
