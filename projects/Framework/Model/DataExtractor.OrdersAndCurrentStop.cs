/*
 * Derives order and stop details for a producing unit from the data model: order usages on that
 * unit give distinct completed or still-open orders, and stops from the last ten days give the
 * first one when it is still ongoing.
 */
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Model
{
    public partial class DataExtractor : IDataExtractor
    {
        public List<object> GetCompletedOrders(IRSProxyItem producingUnit, IDataModel model)
        {
            // Usages without a producing unit are skipped before its ID is read, and Distinct
            // returns an order with several ended usages only once.
            var completedOrders = model.GetItems(RSEntityTypes.RSOrderUsage, true).Cast<dynamic>().Where(
                ou => ou.ProducingUnit != null
                      && ou.ProducingUnit.ID ==
                      producingUnit.ID
                      && ou.IntervalEnd !=
                      null).Select(ou => ou.Order).Distinct().ToList();
            return completedOrders;
        }

        public List<object> GetCurrentOrders(IRSProxyItem producingUnit, IDataModel model)
        {
            // The unit is matched with == on the object itself, not by ID; an open usage has a
            // null IntervalEnd.
            var currentOrders = model.GetItems(RSEntityTypes.RSOrderUsage, true).Cast<dynamic>().Where(
                ou => ou.ProducingUnit == producingUnit
                      && ou.IntervalEnd ==
                      null).Select(ou => ou.Order).Distinct().ToList();

            return currentOrders;
        }

        public RSStopItem GetCurrentStop(IRSProxyItem producingUnit, IDataModel model)
        {
            RSStopItemCollection stopItemCollection = RSStopItemCollection.GetRSStopItemCollectionInInterval(producingUnit, RSDateTime.Now.AddDays(-10), null, 1, false, false, false, false, model);
            if (stopItemCollection.StopItems.Count > 0)
            {
                var stopItem = (RSStopItem)stopItemCollection.StopItems.FirstOrDefault();
                // Only the first stop is checked, so null is returned when it is not ongoing, even
                // if later stops are.
                if (stopItem != null && stopItem.IsOngoing)
                    return (RSStopItem)stopItemCollection.StopItems.FirstOrDefault();
            }

            return null;
        }
    }
}
