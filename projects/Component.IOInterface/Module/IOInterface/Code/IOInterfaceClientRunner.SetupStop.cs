/*
 * Counts machine cycles while a producing unit is in its setup stop and decides from that count
 * whether the stop may end. Per-unit state lives in three caches keyed by the unit ID: the tracked
 * production data ID, the running cycle count and the time of the last counted cycle. Each call
 * reads and updates those caches, so calls for one unit must arrive in event order.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Linq;


namespace Module.IOInterface.Code
{

    public partial class IOInterfaceClientRunner
    {
        #region Private Methods

        /// <summary>
        /// Returns true when cycle counting does not apply: the stop is not the unit's setup stop,
        /// no work time is open, or the setup cycle count is zero. It returns false when counting
        /// is disabled, the window resets or the count is still short of SetupCycles.
        /// </summary>
        private bool HandleSetupStop(dynamic Stop, dynamic ProducingUnit, IOInterfaceInputTriggerEventArgs eventArgs)
        {
            //Stop if setup stop isn't enabled for Cycles
            if (ProducingUnit.DisableEndSetupStopOnCycle)
                return false;


            //Only handle stops with the setup stop reason of the producing unit
            if (Stop.StopReason != null && Stop.StopReason == ProducingUnit.SetupStopReason)
            {
                // The open work time is the one with no IntervalEnd; the first match is used.
                dynamic productionWorkTime = ((RSReferenceCollectionBase)ProducingUnit.ProducingUnitWorkTime).Where(x => ((dynamic)x).IntervalEnd == null).FirstOrDefault();

                //Has active setuptime in time shift
                if (productionWorkTime != null)
                {
                    dynamic productionData = productionWorkTime.ProductionData;
                    long stopCycles = productionData.SetupCycles;
                    double maxCycleTimeInSeconds = productionData.LongestCycleTime;

                    //Has Cycle mod setup time
                    if (stopCycles > 0)
                    {
                        Guid currentProductionDataId = default(Guid);
                        // A missing entry leaves the default Guid, which never equals a real ID,
                        // so a new unit always takes the reset branch below.
                        if (_currentProductionWorkTime.ContainsKey(ProducingUnit.ID))
                        {
                            currentProductionDataId = _currentProductionWorkTime.GetItem(ProducingUnit.ID);
                        }

                        // Reset cycles if first cycle or production data changed
                        if (currentProductionDataId != productionData.ID)
                        {
                            _currentSetupCycles.AddItem(ProducingUnit.ID, 0);
                            _currentProductionWorkTime.AddItem(ProducingUnit.ID, productionData.ID);
                            _currentLastCycleDate.AddItem(ProducingUnit.ID, null);
                        }

                        DateTime? currentLastCylceDate = null;
                        if (_currentLastCycleDate.ContainsKey(ProducingUnit.ID))
                        {
                            currentLastCylceDate = _currentLastCycleDate.GetItem(ProducingUnit.ID);
                        }

                        // Check if cycle is outdated (More time passed than longest cycle time) and reset
                        if (currentLastCylceDate != null)
                        {
                            // Example: with LongestCycleTime 60 and LastTimeStamp 10:01:30, a last
                            // cycle after 10:00:30 counts as continuing. The comparison is strict,
                            // so a gap of exactly 60 seconds resets.
                            DateTime earliestLastCycleDate = eventArgs.LastTimeStamp.AddSeconds(-maxCycleTimeInSeconds);
                            // Count cycle if last cycle is within the longest cycle time (Cycle is active)
                            if (earliestLastCycleDate < currentLastCylceDate)
                            {
                                long numberOfCycles = 0;


                                if (_currentSetupCycles.ContainsKey(ProducingUnit.ID))
                                {
                                    numberOfCycles = _currentSetupCycles.GetItem(ProducingUnit.ID);
                                }


                                // NumberOfEvents is added because one trigger can report several
                                // cycles.
                                numberOfCycles += eventArgs.NumberOfEvents;
                                _currentSetupCycles.AddItem(ProducingUnit.ID, numberOfCycles);
                                _currentLastCycleDate.AddItem(ProducingUnit.ID, eventArgs.LastTimeStamp);



                                // Example: SetupCycles 3, with two cycles already counted and one
                                // new event, gives 3, which returns true.
                                return numberOfCycles >= stopCycles;
                            }
                        }

                        //Reset
                        _currentSetupCycles.AddItem(ProducingUnit.ID, 0);
                        // Events that open a new window only set its start time and are not
                        // counted, so the first cycle after a gap adds nothing.
                        _currentLastCycleDate.AddItem(ProducingUnit.ID, eventArgs.LastTimeStamp);
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion
    }
}
