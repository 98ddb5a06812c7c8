/*
 * Works out a time interval for a live proxy item by checking at runtime which properties it has
 * and reading them dynamically. A non-null nested ProducingUnitWorkTime is handled first, by
 * recursion; otherwise a ProducingUnit ID is required, paired with either
 * IntervalStart/IntervalEnd or TimeStamp/LastTimeStamp.
 */
namespace Library.DataProxy
{
    using System;
    using ALNEVIO.RSProduction.Utils;
    using ALNEVIO.RSProduction.Framework.Data.Model;

    namespace Model
    {
        public partial class DataPackagingService
        {

            private static bool TryGetIntervalFromLiveItem(IRSProxyItem item, out EntityInterval interval)
            {
                // Every false return leaves the interval at its default value.
                interval = default(EntityInterval);

                if (TypeHelper.PropertyExists(item, "ProducingUnitWorkTime"))
                {
                    if (((dynamic)item).ProducingUnitWorkTime != null)
                    {
                        // The result comes only from the nested object, so the outer item's own
                        // unit and times are not used as a fallback.
                        return TryGetIntervalFromLiveItem(((dynamic)item).ProducingUnitWorkTime, out interval);
                    }
                }

                if (!TypeHelper.PropertyExists(item, "ProducingUnit"))
                {
                    return false;
                }

                if (((dynamic)item).ProducingUnit == null)
                {
                    return false;
                }

                Guid unitId = ((dynamic)item).ProducingUnit.ID;

                DateTime? endTime = null;
                if (TypeHelper.PropertyExists(item, "IntervalStart") && ((dynamic)item).IntervalStart != null)
                {
                    // A missing IntervalEnd property gives a null end time, and success then
                    // depends only on whether CreateInterval yields a valid interval.
                    endTime = TypeHelper.PropertyExists(item, "IntervalEnd") ? (DateTime?)((dynamic)item).IntervalEnd : null;
                    interval = CreateInterval(unitId, ((dynamic)item).IntervalStart, endTime);
                    return interval.IsValid;
                }

                if (TypeHelper.PropertyExists(item, "TimeStamp") && ((dynamic)item).TimeStamp != null)
                {
                    DateTime? lastTimeStamp = TypeHelper.PropertyExists(item, "LastTimeStamp") ? (DateTime?)((dynamic)item).LastTimeStamp : null;
                    // Used only when there is no usable IntervalStart; LastTimeStamp is passed as
                    // null when the item lacks that property.
                    return TryGetProductionItemInterval(unitId, ((dynamic)item).TimeStamp, lastTimeStamp, out interval);
                }

                return false;
            }
        }
    }
}
