using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Framework.Model
{
    public partial class DataExtractor : Data.Model.IDataExtractor
    {
        /// <summary>
        /// Returns current article and product settings object for the unit, based on selected model.
        /// </summary>
        /// <param name="producingUnit"> Producing unit to get </param>
        /// <returns>currently runnig article and product settings on unit</returns>
        public dynamic GetCurrentOrderArticle(IRSProxyItem producingUnit, Data.Model.IDataModel model)
        {
            // Only the first current order is used. With no orders the result is null, and so is
            // the returned article.
            dynamic currentOrder = GetCurrentOrders(producingUnit, model).FirstOrDefault();

            if (currentOrder != null)
                return currentOrder.Article;
            else
                return null;
        }
        /// <summary>
        /// Returns a list of current operator worktimes on the unit.
        /// </summary>
        /// <param name="producingUnit">Producing unit to get current operatorworktimes for</param>
        public List<dynamic> GetCurrentOperatorWorkTimes(IRSProxyItem producingUnit, Data.Model.IDataModel model)
        {
            // The work time collection is cast to IRSProxyItem before filtering, so every element
            // must be an IRSProxyItem or the cast throws. A null IntervalEnd marks a period that
            // is still open.
            return ((IEnumerable<IRSProxyItem>)((dynamic)producingUnit).OperatorWorkTime).ToList().Cast<dynamic>()
                            .Where(s => s.IntervalEnd == null).ToList();
        }
        /// <summary>
        /// Returns a list of currently active production unit worktimes for specified producing unit in Instance 
        /// </summary>
        /// <param name="producingUnit">A producing unit to get active worktimes for</param>
        /// <returns>Returns a list of currently active production unit worktimes for specified producing unit</returns>
        public List<dynamic> GetCurrentPUWorkTimes(IRSProxyItem producingUnit, Data.Model.IDataModel model)
        {
            // With no unit there are no open periods, so an empty list is returned instead of
            // null.
            if (producingUnit != null)
            {
                return ((IEnumerable<dynamic>)((dynamic)producingUnit).ProducingUnitWorkTime)
                    .Where(x => x.IntervalEnd == null).ToList();
            }

            return new List<dynamic>();
        }
        /// <summary>
        /// Returns article object on producing unit
        /// </summary>
        public dynamic GetCurrentArticle(IRSProxyItem producingUnit, Data.Model.IDataModel model)
        {
            // This returns null when there are no current articles.
            return GetCurrentArticles(producingUnit, model).FirstOrDefault();
        }
        /// <summary>
        /// Gets OEE data from shift instances. Interval ends that are open or in the future are treated as now.
        /// </summary>
        /// <param name="ShiftInstances">A list of shift instances.</param>
        /// <param name="ProducingUnit">Producing Unit to get OEE data for</param>
        /// <returns>OEE data for specified producing unit</returns>
        public RSOEEDataItem GetOEEFromShiftInstances(List<dynamic> ShiftInstances, dynamic ProducingUnit, Data.Model.IDataModel Model)
        {
            List<ProductionDataInterval> intervals = new List<ProductionDataInterval>();
            // The current time is read once, so every interval in this call is clamped to the same
            // instant.
            DateTime now = RSDateTime.Now;
            intervals.AddRange(from instances in ShiftInstances
                               select new ProductionDataInterval()
                               {
                                   ProducingUnit = ProducingUnit,
                                   IntervalStart = instances.IntervalStart,
                                   IntervalEnd = ((instances.IntervalEnd ?? now) >= now ? now : instances.IntervalEnd)
                               });
            // Intervals are built in the same order as the shift instances. Only the producing
            // unit is set on each, besides its start and end.
            return RSOEEDataItem.GetRSOEEDataItem(intervals, false);
        }
    }
}
