/*
 * Records the shortest and longest cycle times on a dynamic cycle item, using the package's cycle
 * time for existing items and an average interval when a trigger batches several events. Each
 * change is saved through the environment model as soon as it is set.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.DataRepositoryShared;
using Library.DataRepositoryShared.Syncronization;
using Library.MQTT;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        private void CalculateCycleTimes(IOInterfaceInputTriggerEventArgs eventArgs, bool createNew, double cycleTimeFromPackage, dynamic currentCycleItem)
        {
            // A newly created item does not take the package's cycle time.
            if (!createNew)
            {
                UpdateCycleMinMax(currentCycleItem, cycleTimeFromPackage);
            }

            if(eventArgs.NumberOfEvents > 1)
            {
                // Averages the gaps between events, e.g. stamps 0 s and 10 s across 5 events give
                // 10 / 4 = 2.5 s. The guard above avoids dividing by zero.
                var cycleTimeOfEntryNotSensed = (eventArgs.LastTimeStamp - eventArgs.timeStamp).TotalSeconds / (eventArgs.NumberOfEvents - 1);
                UpdateCycleMinMax(currentCycleItem, cycleTimeOfEntryNotSensed);
            }
        }

        private void UpdateCycleMinMax(dynamic cycleItem, double totalSeconds)
        {
            //set min cycle
            if (totalSeconds < cycleItem.MinCycleTime || cycleItem.MinCycleTime == 0)
            {
                // A MinCycleTime of 0 counts as unset, so the first value always replaces it.
                cycleItem.MinCycleTime = totalSeconds;
                _environment.Model.Save(cycleItem);
            }


            //set max cycle
            if (totalSeconds > cycleItem.MaxCycleTime)
            {
                cycleItem.MaxCycleTime = totalSeconds;
                _environment.Model.Save(cycleItem);
            }

        }
    }
}
