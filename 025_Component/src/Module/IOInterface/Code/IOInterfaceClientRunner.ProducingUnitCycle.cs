using System;
using Library.Data;
using DataRepositoryShared;
using Library.DataRepositoryShared;
using Library.DataRepositoryShared.Syncronization;
using Microsoft.Win32;
using OpcLabs.EasyOpc.DataAccess;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        /// <summary>
        /// Records one cycle entry for the action's producing unit and keeps it as that unit's
        /// latest cycle, so the next call can derive a per-piece cycle time.
        /// </summary>
        private void CreateNewProducingUnitCycle(IOInterfaceInputTriggerEventArgs EventArgs, dynamic Action)
        {
            UpdateOngoingProductionValues(Action);
            dynamic thisProducingUnitCycle = _model.CreateNew(RSEntityTypes.RSProducingUnitCycle);
            //Sätter timestampprop
            thisProducingUnitCycle.TimeStamp = EventArgs.timeStamp;
            thisProducingUnitCycle.LastTimeStamp = EventArgs.LastTimeStamp;
            thisProducingUnitCycle.ProducingUnit = Action.ProducingUnit;
            thisProducingUnitCycle.Quantity = EventArgs.NumberOfEvents;

            if (currentCycleItem.ContainsKey(Action.ProducingUnit.ID))
            {
                // Time between the previous cycle's LastTimeStamp and this timestamp, split over
                // the pieces, e.g. 30 s over 3 events gives 10 s per piece.
                var cycleTime = (EventArgs.timeStamp - currentCycleItem.GetItem(Action.ProducingUnit.ID).LastTimeStamp).TotalSeconds / EventArgs.NumberOfEvents;
                // Min and max are set only for a positive time below the unit's longest cycle
                // time.
                if (cycleTime < currentLongestCycleTime.GetItem(Action.ProducingUnit.ID) && cycleTime > 0)
                {
                    thisProducingUnitCycle.MinCycleTime = cycleTime;
                    thisProducingUnitCycle.MaxCycleTime = cycleTime;
                }
                // Removing first leaves only the newest cycle stored for each unit.
                currentCycleItem.RemoveItem(Action.ProducingUnit.ID);
            }
            currentCycleItem.AddItem(Action.ProducingUnit.ID, thisProducingUnitCycle);

            _model.Save(thisProducingUnitCycle);
        }
    }
}
