using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Collections
{
	/// <summary>
	/// Values stored under half-open intervals, kept ordered by start, that answers which entries
	/// overlap a given interval (touching ranges do not overlap, as in Interval.OverlapsWith).
	/// </summary>
	public class IntervalTree<TKey, TValue> where TKey : IComparable<TKey>
	{
		private readonly List<KeyValuePair<Interval<TKey>, TValue>> entries = new List<KeyValuePair<Interval<TKey>, TValue>>();

		public IEnumerable<KeyValuePair<Interval<TKey>, TValue>> IntervalValuePairs
		{
			get { return entries.ToList(); }
		}

		public IEnumerable<TValue> Values
		{
			get { return entries.Select(x => x.Value).ToList(); }
		}

		public void Add(TKey start, TKey end, TValue value)
		{
			var interval = new Interval<TKey>(start, end);
			int index = FirstStartNotBefore(start, true);
			entries.Insert(index, new KeyValuePair<Interval<TKey>, TValue>(interval, value));
		}

		/// <summary>
		/// Removes the entry stored under exactly this interval with this value; false when there is none.
		/// </summary>
		public bool Delete(Interval<TKey> interval, TValue value)
		{
			for (int i = FirstStartNotBefore(interval.Start, false); i < entries.Count && entries[i].Key.Start.CompareTo(interval.Start) == 0; i++)
			{
				if (entries[i].Key.End.CompareTo(interval.End) == 0 && EqualityComparer<TValue>.Default.Equals(entries[i].Value, value))
				{
					entries.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		public List<KeyValuePair<Interval<TKey>, TValue>> GetIntervalsOverlappingWith(Interval<TKey> interval)
		{
			var result = new List<KeyValuePair<Interval<TKey>, TValue>>();
			GetIntervalsOverlappingWith(interval, ref result);
			return result;
		}

		public void GetIntervalsOverlappingWith(Interval<TKey> interval, ref List<KeyValuePair<Interval<TKey>, TValue>> result)
		{
			// Entries starting at or after the end of the interval cannot overlap it.
			int last = FirstStartNotBefore(interval.End, false);
			for (int i = 0; i < last; i++)
			{
				if (entries[i].Key.OverlapsWith(interval))
					result.Add(entries[i]);
			}
		}

		/// <summary>
		/// Index of the first entry whose start is at or after the key (after it when afterEqual).
		/// </summary>
		private int FirstStartNotBefore(TKey key, bool afterEqual)
		{
			int lo = 0, hi = entries.Count;
			while (lo < hi)
			{
				int mid = (lo + hi) / 2;
				int cmp = entries[mid].Key.Start.CompareTo(key);
				if (cmp < 0 || (afterEqual && cmp == 0))
					lo = mid + 1;
				else
					hi = mid;
			}
			return lo;
		}
	}
}
