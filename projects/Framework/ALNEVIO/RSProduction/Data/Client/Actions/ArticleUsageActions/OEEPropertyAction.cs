/*
 * Builds OEE data for one proxy item. It reads the item's interval bounds and producing unit
 * dynamically and wraps them in a one-element interval list. It then passes that list with the
 * item's ID to RSOEEDataItem.GetRSOEEDataItem.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Actions;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Data.Client.Actions.ArticleUsageActions
{
    public class OEEPropertyAction : IPropertyAction
    {


        public dynamic Invoke(IRSProxyItem item)
        {
            // Binding happens at runtime, so an item without IntervalStart, IntervalEnd or
            // ProducingUnit members throws here rather than at compile time.
            DateTime intervalStart = ((dynamic)item).IntervalStart;
            DateTime? intervalEnd = ((dynamic)item).IntervalEnd;
            Guid producingUnitID = item.ID;

            List<ProductionDataInterval> dataIntervalList = new List<ProductionDataInterval>();

            dataIntervalList.Add(new ProductionDataInterval { IntervalStart = intervalStart, IntervalEnd = intervalEnd, ProducingUnit = ((dynamic)item).ProducingUnit });

            return RSOEEDataItem.GetRSOEEDataItem(producingUnitID, dataIntervalList, false);
        }
    }
}
