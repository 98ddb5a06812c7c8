/*
 * Indexes the list's own items by start and end time in an interval tree, filled once on the first
 * query and guarded by a lock, so callers can fetch every item that overlaps a time range.
 */
using ALNEVIO.RSProduction.Framework.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public class IntervalList<T> : List<T> where T : PreparedIntervalDataItemBase
    {
        IntervalTree<DateTime, T> intervalTree = new IntervalTree<DateTime, T>();
        private bool PrepareData = true;
        string lockString = "lock";
        public List<T> GetDataInInterval(DateTime IntervalStart, DateTime IntervalEnd)
        {
            // A zero-length or reversed range matches nothing, so this returns an empty list
            // before touching the tree.
            if (IntervalStart >= IntervalEnd)
            {
                return new List<T>();
            }
            lock (lockString)
            {
                if (PrepareData)
                {
                    foreach (var item in this)
                    {
                        // Items whose end is not after their start get a one-second span, e.g.
                        // 10:00:00 to 10:00:00 is stored as 10:00:00 to 10:00:01.
                        this.intervalTree.Add(item.IntervalStart, item.IntervalEnd > item.IntervalStart ? item.IntervalEnd : item.IntervalStart.AddSeconds(1), item);
                    }
                    this.PrepareData = false;
                }
            }

            List<KeyValuePair<Interval<DateTime>, T>> returnList = new List<KeyValuePair<Interval<DateTime>, T>>();
            this.intervalTree.GetIntervalsOverlappingWith(new Interval<DateTime>() { Start = IntervalStart, End = IntervalEnd }, ref returnList);

            return returnList.Select(x => x.Value).ToList<T>();


        }
    }

}
