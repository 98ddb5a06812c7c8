using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataRepositoryShared.Syncronization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Library.DataProxy.Model
{
	/// <summary>
	/// This class is an interval tree, only we only return a single element interval because we only need to check for overlap between the two intervals.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class SortedIntervalReportList<T>
	{
		private Interval<DateTime> emptyItem;
		private ThreadsafeGenericGuidDictionary<IntervalTree<DateTime, T>> indexerDataDictionary = new ThreadsafeGenericGuidDictionary<IntervalTree<DateTime, T>>();
		private ThreadsafeGenericGuidDictionary<object> allItems = new ThreadsafeGenericGuidDictionary<object>();
		private string lockItem = "0";

		/// <summary>
		/// this will properly remove a single item from the list without having to go through every instance of the list in memeory
		/// </summary>
		/// <param name="item"></param>
		/// <param name="indexer"></param>
		/// <param name="startTime"></param>
		/// <param name="endTime"></param>
		public void RemoveItem(T item, Guid indexer, DateTime startTime, DateTime? endTime)
		{
			// Items are read through dynamic, so T must expose a Guid ID member or the call throws
			// at run time.
			lock (lockItem)
			if (allItems.ContainsKey(((dynamic)item).ID))
			{
				var dict = indexerDataDictionary.GetItem(indexer);
				if (dict != null)
				{
					// An open end is matched up to the current time, so the search finds entries
					// stored with a MaxValue end.
					var intervalToDestroy = new Interval<DateTime>()
					{
						Start = startTime,
						End = endTime ?? RSDateTime.Now
					};

					var ret = dict
						.GetIntervalsOverlappingWith(intervalToDestroy)
						.Where(x => ((dynamic)x.Value).ID == ((dynamic)item).ID)
						.Select(x => x.Key).FirstOrDefault();

					// emptyItem is never assigned, so this treats a result whose Start and End
					// both equal its default values as no match found.
					if (ret.Start != emptyItem.Start && ret.End != emptyItem.End)
					{
						dict.Delete(ret, item);
						allItems.RemoveItem(((dynamic)item).ID);
						return;
					}
				}

				// If the indexer has no tree or the span search found nothing, every tree is
				// scanned before the identifier is dropped.
				RemoveItem(item);
				allItems.RemoveItem(((dynamic)item).ID);
			}
		}

		/// <summary>
		/// Removes a single item from the collection that has no interval tree and only 1 matching guid
		/// </summary>
		/// <param name="item"></param>
		public void RemoveItem(T item)
		{
			if (item == null)
				return;

			lock (lockItem)
			if (allItems.ContainsKey(((dynamic)item).ID))
			{

				foreach (var dict in indexerDataDictionary.GetDictionary()) //enumerate through the indexer dictionary if we need to as a last resort
				{
					// Null values are skipped so that reading ID through dynamic does not throw.
					var ret = dict.Value.IntervalValuePairs.Where(x => x.Value != null && ((dynamic)x.Value).ID == ((dynamic)item).ID).Select(x => x.Key).FirstOrDefault();
					var res = dict.Value.Delete(ret, item);

					// Trees left empty are dropped, so queries no longer visit their indexer.
					if (dict.Value.Values.ToList().Count == 0)
					{
						indexerDataDictionary.RemoveItem(dict.Key);
					}

					// The scan stops at the first tree where the delete succeeded.
					if (res) //break because we found the item we were looking for
						break;
				}

				allItems.RemoveItem(((dynamic)item).ID);
			}
		}

		/// <summary>
		/// Adds item to the item list
		/// </summary>
		/// <param name="item"></param>
		/// <param name="indexer"></param>
		/// <param name="update"></param>
		public void AddIntervalItem(T item, DateTime intervalStart, DateTime? intervalEnd, IRSProxyItem indexer, bool update = false, bool bulk = false)
		{
			if (indexer == null)
				return;

			var xsTime = intervalStart;
			var xe = intervalEnd;

			lock (lockItem)
			{

				// The problem with this is that legacy time is originally assigned the same time for start & end when there are two different events on a logged in ops. To this end in order for these to be two clicks, we try and remove the dupe it otherwise chokes the Reports for a single ack/unack.
				// This gives them 1 millisecond difference to see it in the report.
				if (xe.HasValue && xsTime >= xe)
				{
					// A span that ends at or before its start becomes 1 ms long, e.g. start
					// 10:00:00.000 with end 09:59:59.000 becomes 10:00:00.001.
					xe = xsTime.AddMilliseconds(1);
				}

				// Any existing copy is removed first, so an identifier appears in at most one
				// tree. This runs inside the lock, and the lock is reentrant for the same thread.
				if (update || allItems.ContainsKey(((dynamic)item).ID))
					RemoveItem(item, indexer.ID, xsTime, xe);

				if (!indexerDataDictionary.ContainsKey(indexer.ID))
				{
					var intervalTree = new IntervalTree<DateTime, T>();
					// An open end is stored as DateTime.MaxValue, so the entry overlaps every
					// query that starts after it.
					intervalTree.Add(xsTime, xe ?? DateTime.MaxValue, item);
					indexerDataDictionary.AddItem(indexer.ID, intervalTree);
				}
				else
				{
					var dictItem = indexerDataDictionary.GetItem(indexer.ID);
					dictItem.Add(xsTime, xe ?? DateTime.MaxValue, item);
				}

				// allItems keys on the same ID, which lets GetItem find the entry without knowing
				// its indexer.
				allItems.AddItem(((dynamic)item).ID, item);
			}
		}

		/// <summary>
		/// Returns a list of intersecting intervals in memory using the interval tree and the input of two DateTimes where the interval tree says yes.
		/// </summary>
		/// <param name="indexer"></param>
		/// <param name="intervalStart"></param>
		/// <param name="intervalEnd"></param>
		public List<T> GetIntersectingIntervals(DateTime intervalStart, DateTime intervalEnd, Guid indexer)
		{
			lock (lockItem)
			{
				if (indexerDataDictionary.ContainsKey(indexer))
				{
					// are we searching by indexer, if so return, otherwise use the OverlapsWith.

					var dict = indexerDataDictionary.GetItem(indexer);
					var itms = dict.GetIntervalsOverlappingWith(new Interval<DateTime>() { Start = intervalStart, End = intervalEnd });

					return itms.Select(x => x.Value).ToList();
				}
			}

			// An unknown indexer yields an empty list, not null.
			return new List<T>();
		}

		/// <summary>
		/// Returns a list of intersecting intervals in memory using the interval tree and the input of two DateTimes where the interval tree says yes.
		/// </summary>
		/// <param name="intervalStart"></param>
		/// <param name="intervalEnd"></param>
		public List<T> GetIntersectingIntervals(DateTime intervalStart, DateTime intervalEnd)
		{
			lock (lockItem)
			{
				var retItems = new List<T>();

				foreach (var dict in indexerDataDictionary.GetDictionary())
				{
					var itms = dict.Value.GetIntervalsOverlappingWith(new Interval<DateTime>() { Start = intervalStart, End = intervalEnd });
					// Results are gathered from every indexer, and their order follows the
					// dictionary's enumeration order.
					retItems.AddRange(itms.Select(x => x.Value)); //get all items that match the filters
				}

				return retItems;
			}
		}

		/// <summary>
		/// Use this when you need to get an item by it's ID (Guid)
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public object GetItem(Guid id)
		{
			// Returns null when the identifier is absent. Callers must cast the result back to T.
			return allItems.ContainsKey(id) ? allItems.GetItem(id) : null;
		}
	}
}
