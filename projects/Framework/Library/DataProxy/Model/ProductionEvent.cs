/*
 * Holds a time span plus an arbitrary item, exposing an end time that falls back when unset and a
 * numeric type code read from the item's entity type at runtime.
 */
using System;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
    }

    public class ProductionEvent
    {
        public DateTime StartTime { get; set; }
        private DateTime? endTime { get; set; }

        public DateTime EndTime
        {
            get
            {
                // A null end time yields DateTime.MaxValue, so open-ended events compare as later
                // than any finite end.
                if (!endTime.HasValue)
                {
                    return DateTime.MaxValue;
                }

                return endTime.Value;
            }
        }

        public dynamic Item
        {
            get;
            set;
        }

        public int Type
        {
            get
            {
                // Bound at runtime: categorized stops give 0, anything else 1; an item without
                // EntityTypeID throws a RuntimeBinderException.
                return (((dynamic)Item).EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSCategorizedStop) ? 0 : 1;
            }
        }

        public ProductionEvent(DateTime startTime, DateTime? endTime, object item)
        {
            this.StartTime = startTime;
            this.endTime = endTime;
            this.Item = item;
        }
    }
}
