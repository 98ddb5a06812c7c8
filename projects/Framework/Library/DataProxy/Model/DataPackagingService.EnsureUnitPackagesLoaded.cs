/*
 * For a producing unit, finds stored data packages overlapping a requested interval that starts
 * before the compression cutoff, unpacks each one not yet cached, and adds its scraps, cycles,
 * shifts, work times, stops, reworks and breaks to the report model before caching it.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        public void EnsureDataPackageLoaded(dynamic producingUnit, DateTime intervalStart, DateTime intervalEnd)
        {
            // With a setting of 30, the cutoff is midnight thirty days ago; a later intervalStart
            // skips all work.
            if (intervalStart < DateTime.Now.AddDays(-GetCompressionSettings().CompressDataOlderThan).Date)
            {
                // Strict comparisons exclude a package that only touches the interval at a
                // boundary.
                var dataProxies = ((RSReferenceCollectionBase)producingUnit.DataPackages).Where(x => ((dynamic)x).IntervalStart < intervalEnd && ((dynamic)x).IntervalEnd > intervalStart).ToList();

                foreach (dynamic package in dataProxies)
                {
                    DataPackage unpackedData;
                    // Skipping cached IDs keeps a package's items from being added to the report
                    // model twice.
                    if (!cachedDataPackages.ContainsKey(package.ID))
                    {
                        unpackedData = DataPackage.Deserialize(package.Data);
                        CompressedBase.RunWithoutChangeRegistration(() =>
                        {
                            AddProductionToReportModel(unpackedData.Scraps.ToList<ICompressedProductionItem>(), package.IntervalStart, package.IntervalEnd);
                            AddProductionToReportModel(unpackedData.Cycles.ToList<ICompressedProductionItem>(), package.IntervalStart, package.IntervalEnd);
                            AddIntervalsToReportModel(unpackedData.Shifts.ToList<ICompressedIntervalItem>(), package.IntervalStart, package.IntervalEnd);
                            AddIntervalsToReportModel(unpackedData.WorkTimes.ToList<ICompressedIntervalItem>(), package.IntervalStart, package.IntervalEnd);
                            AddIntervalsToReportModel(unpackedData.Stops.ToList<ICompressedIntervalItem>(), package.IntervalStart, package.IntervalEnd);
                            AddProductionToReportModel(unpackedData.Reworks.ToList<ICompressedProductionItem>(), package.IntervalStart, package.IntervalEnd);
                            AddIntervalsToReportModel(unpackedData.Breaks.ToList<ICompressedIntervalItem>(), package.IntervalStart, package.IntervalEnd);
                        });

                        // Registration comes last, so if unpacking or adding throws, the package
                        // stays uncached and is retried on a later call.
                        RegisterCachedPackage(package.ID, package, unpackedData);
                    }
                }
            }
        }
    }
}
