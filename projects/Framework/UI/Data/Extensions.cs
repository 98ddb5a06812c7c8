/*
 * Helpers for two jobs: clipping and filtering DimensionInterval sequences against a time window,
 * and merging incoming proxy items into an existing list. The interval helpers compose:
 * IntersectsInterval drops intervals outside the window, and ToCappedList then sorts the rest and
 * clamps them to it. The three SyncChanges overloads change the source list in place; the IList
 * and ObservableCollection ones share one rule, while the RangeObservableCollection one follows a
 * different rule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Data
{
    public static class Extensions
    {
        /// <summary>
        /// Returns new DimensionInterval objects sorted by StartTime, each clamped to the window;
        /// for example 08:00–12:00 against 09:00–11:00 gives 09:00–11:00. Intervals wholly outside
        /// the window are kept and can end up with StartTime after EndTime, so filter with
        /// IntersectsInterval first. ConnectedDimensions is assigned from the input, not rebuilt.
        /// </summary>
        public static List<DimensionInterval> ToCappedList(this IEnumerable<DimensionInterval> query, DateTime startDate, DateTime endDate)
        {
            return query.OrderBy(x => x.StartTime).Select(x =>
            {
                DimensionInterval result = new DimensionInterval();

                result.StartTime = x.StartTime > startDate ? x.StartTime : startDate;
                result.EndTime = x.EndTime < endDate ? x.EndTime : endDate;
                result.ConnectedDimensions = x.ConnectedDimensions;

                return result;

            }).ToList();
        }

        /// <summary>
        /// Keeps intervals that overlap the window: one starting exactly at endDate is kept, one
        /// ending exactly at startDate is dropped. The result is lazy and is evaluated each time it
        /// is enumerated.
        /// </summary>
        public static IEnumerable<DimensionInterval> IntersectsInterval(this IEnumerable<DimensionInterval> query, DateTime startDate, DateTime endDate)
        {
            return query.Where(x => x.StartTime <= endDate && x.EndTime > startDate);
        }

        /// <summary>
        /// Removes every source item whose ID and EntityTypeID pair matches an incoming item, then
        /// appends each incoming item that is not disabled. Disabled incoming items therefore
        /// delete their match, and enabled ones replace it at the end of the list. ToList ends the
        /// join before any Remove, so the source is not changed while the join still reads it.
        /// </summary>
        public static void SyncChanges(this IList<IRSProxyItem> source, IEnumerable<IRSProxyItem> items)
        {
            foreach (var item in source.Join(items, s => new { s.ID, s.EntityTypeID }, i => new { i.ID, i.EntityTypeID }, (s, i) => s).ToList())
            {
                source.Remove(item);
            }
            foreach (var item in items)
            {
                if (!item.Disabled)
                {
                    source.Add(item);
                }
            }
        }
        /// <summary>
        /// Matches on ID only: a known ID with a disabled incoming item is removed, a known enabled
        /// item is left in place and not replaced, and an unknown ID is added even when disabled.
        /// ToDictionary throws if two distinct source items share an ID. Remove is given the
        /// incoming instance, so it removes only the entry that is equal to that instance.
        /// </summary>
        public static void SyncChanges(this RangeObservableCollection<IRSProxyItem> source, IEnumerable<IRSProxyItem> items)
        {
            var existing = source.Distinct().ToDictionary(i => i.ID);
            foreach (var item in items)
            {
                if (existing.ContainsKey(item.ID))
                {
                    if (item.Disabled)
                    {
                        source.Remove(item);
                    }
                }
                else
                {
                    source.Add(item);
                }
                
            }

        }
        /// <summary>
        /// Same rule as the IList overload; on an ObservableCollection each Remove and Add raises
        /// its own change notification.
        /// </summary>
        public static void SyncChanges(this ObservableCollection<IRSProxyItem> source, IEnumerable<IRSProxyItem> items)
        {
            foreach (var item in source.Join(items, s => new { s.ID, s.EntityTypeID }, i => new { i.ID, i.EntityTypeID }, (s, i) => s).ToList())
            {
                source.Remove(item);
            }
            foreach (var item in items)
            {
                if (!item.Disabled)
                {
                    source.Add(item);
                }

            }

        }
    }

}
