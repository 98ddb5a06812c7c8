/*
 * Records a producing-unit trigger as a new saved cycle entity and times it against the unit's
 * previous cycle, which is kept per unit ID in currentCycleItem between calls.
 */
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
        private void CreateNewProducingUnitCycle(IOInterfaceInputTriggerEventArgs eventArgs, dynamic action)
        {
            UpdateOngoingProductionValues(action);
            dynamic thisProducingUnitCycle = _model.CreateNew(RSEntityTypes.RSProducingUnitCycle);
            //Sätter timestampprop
            thisProducingUnitCycle.TimeStamp = eventArgs.timeStamp;
            thisProducingUnitCycle.LastTimeStamp = eventArgs.LastTimeStamp;
            thisProducingUnitCycle.ProducingUnit = action.ProducingUnit;
            thisProducingUnitCycle.Quantity = eventArgs.NumberOfEvents;

            if (currentCycleItem.ContainsKey(action.ProducingUnit.ID))
            {
                // Seconds per event since the previous cycle's LastTimeStamp, e.g. 30 seconds over
                // 3 events gives 10.
                var cycleTime = (eventArgs.timeStamp - currentCycleItem.GetItem(action.ProducingUnit.ID).LastTimeStamp).TotalSeconds / eventArgs.NumberOfEvents;
                // Min and max cycle time are set only for a positive time below the unit's current
                // longest cycle time, otherwise left unset.
                if (cycleTime < currentLongestCycleTime.GetItem(action.ProducingUnit.ID) && cycleTime > 0)
                {
                    thisProducingUnitCycle.MinCycleTime = cycleTime;
                    thisProducingUnitCycle.MaxCycleTime = cycleTime;
                }
                currentCycleItem.RemoveItem(action.ProducingUnit.ID);
            }
            // This cycle replaces the previous one, so the next trigger for the unit is timed from
            // this one's LastTimeStamp.
            currentCycleItem.AddItem(action.ProducingUnit.ID, thisProducingUnitCycle);

            _model.Save(thisProducingUnitCycle);
        }
    }
}
