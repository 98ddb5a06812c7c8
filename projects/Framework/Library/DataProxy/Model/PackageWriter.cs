using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;

namespace Library.DataProxy.Model
{
    /// <summary>
    /// Copies a live item into a data package, through the package's Add method for its
    /// compressed type.
    /// </summary>
    internal static class PackageWriter
    {
        /// <summary>
        /// False when the compressed type has no list of its own in the package (nested work time
        /// items, production data) or the package's Add method skipped the item.
        /// </summary>
        public static bool CopyIntoPackage(DataPackage package, Guid compressedType, IRSProxyItem item)
        {
            var data = new List<object> { item };
            if (compressedType == RSEntityTypes.RSCompressedStop)
                return Added(() => package.Stops, () => package.AddStops(data));
            if (compressedType == RSEntityTypes.RSCompressedShiftInstance)
                return Added(() => package.Shifts, () => package.AddShifts(data));
            if (compressedType == RSEntityTypes.RSCompressedShiftBreak)
                return Added(() => package.Breaks, () => package.AddBreaks(data));
            if (compressedType == RSEntityTypes.RSCompressedCycle)
                return Added(() => package.Cycles, () => package.AddCycles(data));
            if (compressedType == RSEntityTypes.RSCompressedScrap)
                return Added(() => package.Scraps, () => package.AddScraps(data));
            if (compressedType == RSEntityTypes.RSCompressedRework)
                return Added(() => package.Reworks, () => package.AddReworks(data));
            if (compressedType == RSEntityTypes.RSCompressedProducingUnitWorkTime ||
                compressedType == RSEntityTypes.RSCompressedOrderUsage ||
                compressedType == RSEntityTypes.RSCompressedArticleUsage)
                return Added(() => package.WorkTimes, () => package.AddWorkTimes(data));
            return false;
        }

        private static bool Added<T>(Func<List<T>> list, Action add)
        {
            int before = list() == null ? 0 : list().Count;
            add();
            return list() != null && list().Count > before;
        }
    }
}
