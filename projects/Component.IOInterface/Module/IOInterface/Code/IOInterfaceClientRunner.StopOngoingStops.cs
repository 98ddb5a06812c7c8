/*
 * Closes the stops of a producing unit that are still open at an input trigger's timestamp. Each
 * stop spanning that moment is passed to HandleSetupStop, and if that returns true the stop ends
 * at the trigger time, unless an earlier later-starting stop or cycle caps the end. A stop whose
 * capped end is not after its start is disabled instead of ended.
 */
using System;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {

        public void StopOngoingStops(IOInterfaceInputTriggerEventArgs eventArgs, dynamic action)
        {
            // When the unit-level flag is set, every stop is left untouched.
            if (action.ProducingUnit.DisableCycleSignalStopHandling)
            {
                return;
            }

            Guid ID = action.ProducingUnit.ID;

            // A stop is ongoing if it started at or before the trigger and has no end or ends
            // after it. The list is copied first because the loop changes these stops.
            foreach (IRSProxyItem stop in ((RSReferenceCollectionBase)action.ProducingUnit.CategorizedStops).Where(x => (((dynamic)x).IntervalEnd > eventArgs.timeStamp || ((dynamic)x).IntervalEnd == null) && ((dynamic)x).IntervalStart <= eventArgs.timeStamp).ToList())
            {
                if (HandleSetupStop(stop, action.ProducingUnit, eventArgs))
                {
                    DateTime stopEnd = eventArgs.timeStamp;

                    // A stop is a setup stop when its reason equals the unit's setup reason, and
                    // for setup stops cycles are ignored.
                    dynamic isSetupStop = ((dynamic)stop).StopReason != null && ((dynamic)stop).StopReason == action.ProducingUnit.SetupStopReason;

                    IRSProxyItem nextStop = ((RSReferenceCollectionBase)action.ProducingUnit.CategorizedStops).Where(x => ((dynamic)x).IntervalStart >= ((dynamic)stop).IntervalStart && ((dynamic)x).IntervalStart < eventArgs.timeStamp && (x != stop)).OrderBy(x => ((dynamic)x).IntervalStart).FirstOrDefault();

                    IRSProxyItem nextCycle = isSetupStop ? null : ((RSReferenceCollectionBase)action.ProducingUnit.ProducingUnitCycles).Where(x => ((dynamic)x).TimeStamp >= ((dynamic)stop).IntervalStart && ((dynamic)x).TimeStamp < eventArgs.timeStamp).OrderBy(x => ((dynamic)x).TimeStamp).FirstOrDefault();

                    // The end goes to whichever bound comes first. For example, with a stop at
                    // minute 0, the trigger at 30, a cycle at 5 and another stop at 20, stopEnd
                    // becomes 5. Equal times fall to the nextStop branch, which gives the same
                    // value.
                    if (nextStop != null && nextCycle != null && ((dynamic)nextStop).IntervalStart < ((dynamic)nextCycle).TimeStamp)
                    {
                        _log.Error($"Prevented setting endtime on stop after next stop starttime. StopID: {stop.ID} ProducingUnitID: {ID}", "CycleSignal.StopOngoingStop");
                        stopEnd = ((dynamic)nextStop).IntervalStart;
                    }
                    else if (nextStop != null && nextCycle != null && ((dynamic)nextStop).IntervalStart > ((dynamic)nextCycle).TimeStamp)
                    {
                        _log.Error($"Prevented setting endtime on stop after next cycle start. StopID: {stop.ID} ProducingUnitID: {ID}", "CycleSignal.StopOngoingStop");
                        stopEnd = ((dynamic)nextCycle).TimeStamp;
                    }
                    else if (nextStop != null)
                    {
                        _log.Error($"Prevented setting endtime on stop after next stop starttime. StopID: {stop.ID} ProducingUnitID: {ID}", "CycleSignal.StopOngoingStop");
                        stopEnd = ((dynamic)nextStop).IntervalStart;
                    }
                    else if (nextCycle != null)
                    {
                        _log.Error($"Prevented setting endtime on stop after next cycle start. StopID: {stop.ID} ProducingUnitID: {ID}", "CycleSignal.StopOngoingStop");
                        stopEnd = ((dynamic)nextCycle).TimeStamp;
                    }

                    // A bound equal to the stop's own start, such as another stop starting at the
                    // same moment, would leave an empty interval, so the stop is disabled rather
                    // than ended.
                    if (((dynamic)stop).IntervalStart >= stopEnd)
                    {
                        _log.Error($"Prevented setting endtime on stop before starttime. StopID: {stop.ID} ProducingUnitID: {ID}", "CycleSignal.StopOngoingStop");
                        ((dynamic)stop).Disabled = true;
                        _environment.Model.Save((dynamic)stop);
                    }
                    else
                    {
                        ((dynamic)stop).IntervalEnd = stopEnd;
                        _model.Save(stop);
                    }
                }
            }
        }
    }
}
