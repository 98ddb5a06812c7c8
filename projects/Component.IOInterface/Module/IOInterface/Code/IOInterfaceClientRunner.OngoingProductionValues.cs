/*
 * Stores the longest and shortest cycle time for an action's producing unit. It takes them from
 * work-time items now in progress that carry production data, or from the unit's defaults when
 * none are. The stored longest value is then raised to at least 5.
 */
using System;
using System.Linq;
using Library.DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        private void UpdateOngoingProductionValues(dynamic action)
        {
            // An item counts as ongoing when its interval has started and either has no end or
            // ends later than now.
            var ongoingProductionValues = _model.GetItems(DataRepositoryShared.RSEntityTypes.RSProducingUnitWorkTime, true)
                .Where(x => ((dynamic)x).ProductionData != null &&
                            ((dynamic)x).ProducingUnit == action.ProducingUnit &&
                            ((dynamic)x).IntervalStart <= RSDateTime.Now &&
                            (((dynamic)x).IntervalEnd == null || ((dynamic)x).IntervalEnd > RSDateTime.Now)).ToList();

            if (ongoingProductionValues.Count > 0)
            {
                // With cycle-signal stop handling disabled, the longest value is fixed at 3600 and
                // ignores the production data.
                if (action.ProducingUnit.DisableCycleSignalStopHandling)
                {
                    currentLongestCycleTime.AddItem(action.ProducingUnit.ID, 3600);
                }
                else
                {
                    // Sorting ascending and taking the first picks the smallest value, so ongoing
                    // items with 40 and 25 store 25.
                    currentLongestCycleTime.AddItem(action.ProducingUnit.ID,
                        ongoingProductionValues.Select(x => ((dynamic)x).ProductionData.LongestCycleTime).OrderBy(x => x).FirstOrDefault());
                }

                currentShortestCycleTime.AddItem(action.ProducingUnit.ID,
                    ongoingProductionValues.Select(x => ((dynamic)x).ProductionData.ShortestCycleTime).OrderBy(x => x).FirstOrDefault());
            }
            else
            {
                if (action.ProducingUnit.DisableCycleSignalStopHandling)
                {
                    currentLongestCycleTime.AddItem(action.ProducingUnit.ID, 3600);
                }
                else
                {
                    currentLongestCycleTime.AddItem(action.ProducingUnit.ID, action.ProducingUnit.DefaultLongestCycleTime);
                }

                currentShortestCycleTime.AddItem(action.ProducingUnit.ID, action.ProducingUnit.DefaultShortestCycleTime);
            }

            // This check runs after both branches, so a default of 2 is stored as 5; the shortest
            // value gets no floor.
            if (currentLongestCycleTime.GetItem(action.ProducingUnit.ID) < 5)
            {
                currentLongestCycleTime.AddItem(action.ProducingUnit.ID, 5);
            }
        }
    }
}
