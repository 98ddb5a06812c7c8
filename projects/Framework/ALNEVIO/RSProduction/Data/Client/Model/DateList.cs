/*
 * Holds time-stamped items and picks out those in a time interval, or the one just before it. Both
 * public queries first rule out empty lists and intervals wholly outside the data, then find
 * boundaries with the recursive binary search in GetIndexOf, which only gives correct indices when
 * items are in ascending TimeStamp order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public class DateList : List<PreparedDateItem>
    {
        /// <summary>
        /// Returns items from the first at or after IntervalStart through the last at or before
        /// IntervalEnd, with the start shifted by StartIndexOffset; e.g. times 1..10, interval 3..6
        /// and offset -1 give StartIndex 2, then 1, and a range of 5 items.
        /// </summary>
        public List<PreparedDateItem> GetDataInInterval(DateTime IntervalStart, DateTime IntervalEnd, int StartIndexOffset = 0)
        {
            if (this.Count == 0)
            {
                return new List<PreparedDateItem>();
            }

            if (this.First().TimeStamp >= IntervalEnd)
            {
                return new List<PreparedDateItem>();
            }
            if (this.Last().TimeStamp < IntervalStart)
            {
                // All points are before the interval; a negative offset selects one point counted
                // back from the end, e.g. offset -1 with 10 points gives index 9.
                if (StartIndexOffset < 0 && StartIndexOffset + this.Count >= 0)
                {
                    return new List<PreparedDateItem>() { this[StartIndexOffset + Count] };
                }
                return new List<PreparedDateItem>();
            }
            // The last item is not before IntervalStart, so this search lands on a valid index.
            int StartIndex = GetIndexOf(false, IntervalStart, this);

            if (this[StartIndex].TimeStamp >= IntervalStart && this[StartIndex].TimeStamp < IntervalEnd)
            {
                int EndIndex = GetIndexOf(true, IntervalEnd, this);
                // An offset that would go below zero is ignored and the unshifted start is kept.
                if (StartIndex + StartIndexOffset >= 0)
                {
                    StartIndex += StartIndexOffset;
                }

                return this.GetRange(StartIndex, EndIndex - StartIndex + 1);
            }
            else
            {
                // The item found lies at or after IntervalEnd, so none is inside; a non-zero
                // offset still yields the one item it points at, e.g. -1 gives the last item
                // before the interval.
                if (StartIndexOffset != 0 && StartIndex + StartIndexOffset >= 0 && StartIndex + StartIndexOffset < Count)
                {
                    StartIndex += StartIndexOffset;
                    return new List<PreparedDateItem>() { this[StartIndex] };
                }
                return new List<PreparedDateItem>();
            }
        }
        /// <summary>
        /// Returns null when the data misses the interval or the first item inside it is at index
        /// 0.
        /// </summary>
        public PreparedDateItem GetDataBeforeInterval(DateTime IntervalStart, DateTime IntervalEnd)
        {
            if (this.Count == 0)
            {
                return null;
            }

            if (this.First().TimeStamp >= IntervalEnd)
            {
                return null;
            }
            if (this.Last().TimeStamp < IntervalStart)
            {
                return null;
            }

            int StartIndex = GetIndexOf(false, IntervalStart, this);
            if (this[StartIndex].TimeStamp >= IntervalStart && this[StartIndex].TimeStamp < IntervalEnd)
            {

                if (StartIndex > 0)
                {
                    return this[StartIndex - 1];
                }
                return null;
            }
            else
            {
                // No point lies inside the interval, so the point before the one found is returned.
                return this[StartIndex - 1];
            }
        }
        /// <summary>
        /// With Upper false finds the first index at or after dateTime, with Upper true the last at
        /// or before it.
        /// </summary>
        private int GetIndexOf(bool Upper, DateTime dateTime, List<PreparedDateItem> list)
        {
            if (Upper && list.Last().TimeStamp <= dateTime)
            {
                return list.Count - 1;
            }
            if (!Upper && list.First().TimeStamp >= dateTime)
            {
                return 0;
            }

            return GetIndexOf(Upper, dateTime, list, list.Count / 2, 0, list.Count - 1);
        }
        /// <summary>
        /// Halves the window lower..upper around index until index reaches a bound; e.g. times
        /// 0,10..70 searched lower for 25 visit indices 4, 2, 3, 2 and return 3.
        /// </summary>
        private int GetIndexOf(bool Upper, DateTime dateTime, List<PreparedDateItem> list, int index, int lower, int upper)
        {

            DateTime DateTimeIndex = list[index].TimeStamp;

            if (DateTimeIndex == dateTime)
            {
                return index;
            }

            if (index >= upper || index <= lower)
            {//Index or lower or higher then limits
                if (DateTimeIndex > dateTime)
                {
                    return Upper ? index - 1 : index;
                }
                else
                {
                    return Upper ? index : index + 1;
                }
            }
            else
            {
                if (DateTimeIndex < dateTime)
                {
                    return GetIndexOf(Upper, dateTime, list, index + (int)Math.Ceiling((double)(upper - index) / 2), index, upper);

                }
                else if (DateTimeIndex > dateTime)
                {
                    return GetIndexOf(Upper, dateTime, list, index - (int)Math.Ceiling((double)(index - lower) / 2), lower, index);
                }
            }
            return 0;
        }
    }
}
