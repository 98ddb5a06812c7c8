/*
 * Keeps unpacked data packages and their proxies in two static dictionaries keyed by package ID,
 * lists package proxies from the data model plus the cache without repeating an ID, and adds
 * compressed interval and production items to the report model, flagging each one that reaches
 * outside the package's time range.
 */
using System;
using System.Collections.Generic;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        private static void RegisterCachedPackage(Guid packageId, object packageProxy, DataPackage unpackedData)
        {
            // Both dictionaries are written under the same ID, so an existing entry for that ID is
            // replaced in each.
            cachedDataPackages[packageId] = unpackedData;
            cachedPackageProxies[packageId] = packageProxy;
        }

        private IEnumerable<dynamic> GetKnownPackageProxies()
        {
            HashSet<Guid> packageIds = new HashSet<Guid>();
            foreach (dynamic proxy in dataModel.GetItems(RSEntityTypes.RSDataPackage, true))
            {
                // Data model items are enumerated first, so when an ID is also cached, the model's
                // proxy is returned and the cached one is skipped.
                if (packageIds.Add(proxy.ID))
                    yield return proxy;
            }
            foreach (dynamic proxy in cachedPackageProxies.Values)
            {
                if (proxy != null && packageIds.Add(proxy.ID))
                    yield return proxy;
            }
        }

        private bool TryGetCachedPackage(Guid packageId, out DataPackage package)
        {
            return cachedDataPackages.TryGetValue(packageId, out package);
        }

        public void AddIntervalsToReportModel(List<ICompressedIntervalItem> intervals, DateTime packageStart, DateTime packageEnd)
        {
            foreach (var interval in intervals)
            {
                // The flag is true when the interval sticks out on either side, e.g. 09:50–10:10
                // in a 10:00–11:00 package.
                reportModel.AddItem((dynamic)interval, interval.IntervalStart < packageStart || interval.IntervalEnd > packageEnd);
            }
        }
        public void AddProductionToReportModel(List<ICompressedProductionItem> intervals, DateTime packageStart, DateTime packageEnd)
        {
            foreach (var interval in intervals)
            {
                // Production items are checked the same way, using TimeStamp as the start and
                // LastTimeStamp as the end.
                reportModel.AddItem((dynamic)interval, interval.TimeStamp < packageStart || interval.LastTimeStamp > packageEnd);
            }
        }

    }
}
