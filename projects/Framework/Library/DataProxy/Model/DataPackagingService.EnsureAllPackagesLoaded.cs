/*
 * Loads archived production data into the report model when a requested interval reaches back past
 * the compression cutoff. Each stored package overlapping the interval is deserialized and its
 * scraps, cycles, reworks, shifts, work times, stops and breaks are added to the report model.
 * Each unpacked package is then registered in the package cache, which lets later calls skip it.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System;
using System.Linq;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        public void EnsureDataPackageLoaded(DateTime intervalStart, DateTime intervalEnd)
        {
            // The cutoff is midnight of the day CompressDataOlderThan days ago; with 30, only a
            // start earlier than that midnight leads to loading, and any later start returns at
            // once.
            if (intervalStart < DateTime.Now.AddDays(-GetCompressionSettings().CompressDataOlderThan).Date)
            {
                // The overlap test is strict on both sides, so a package ending exactly at
                // intervalStart is not loaded.
                var packagedData = dataModel.GetItems(RSEntityTypes.RSDataPackage, true).Where(x => ((dynamic)x).IntervalStart < intervalEnd && ((dynamic)x).IntervalEnd > intervalStart).ToList();

                foreach (dynamic package in packagedData)
                {
                    // Skipping cached IDs keeps a package from being added to the report model
                    // twice.
                    if (cachedDataPackages.ContainsKey(package.ID)) continue;

                    DataPackage unpackedData = DataPackage.Deserialize(package.Data);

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

                    // Registering only after the additions means a package whose unpacking throws
                    // is not cached, so a later call will try it again.
                    RegisterCachedPackage(package.ID, package, unpackedData);

                    // The system services user keeps the package item in the data model; for any
                    // other user it is dropped after unpacking.
                    if (Environment.Current.CurrentUserID != RSInstances.RSSystemServicesUser)
                        dataModel.RemoveItemFromModel(package);
                }
            }
        }
    }
}
