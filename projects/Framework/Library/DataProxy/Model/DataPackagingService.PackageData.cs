/*
 * Compresses stored data into interval packages for each producing unit, as long as a settings
 * item fetched by a fixed Guid has its updated-compression flag set. PackageData walks every
 * producing unit and hands each to PackageDataOnProducingUnit along with the weeks-per-run limit.
 * That method calculates and saves the intervals returned by GetIntervalsToCalculate until the
 * limit is reached. Errors are logged at both the unit and the interval level, so one failure does
 * not stop the rest.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System;
using System.Linq;
using System.Reflection;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        /// <summary>
        /// An interval needs calculation when no package matches it or the matching package is
        /// flagged for recalculation.
        /// </summary>
        public bool VerifyIntervalNeedsCalculation(IRSProxyItem producingUnit, DateTime intervalStart, DateTime intervalEnd)
        {
            // Matching requires both the start and the end to be equal, so a package that only
            // overlaps the interval counts as missing.
            dynamic existingPackage = ((RSReferenceCollectionBase)((dynamic)producingUnit).DataPackages).FirstOrDefault(x => ((dynamic)x).IntervalStart == intervalStart && ((dynamic)x).IntervalEnd == intervalEnd);
            return existingPackage == null || existingPackage.Recalculate;
        }

        public void PackageData()
        {
            try
            {
                dynamic packagingSettings = dataModel.GetItem(new Guid("27489916-159b-48b6-b1f3-2be4be124d82"));
                if (packagingSettings.UseUpdatedDataCompression)
                {
                    foreach (IRSProxyItem producingUnit in dataModel.GetItems(global::DataRepositoryShared.RSEntityTypes.RSPulseProducingUnit, true))
                    {
                        // The per-unit catch lets the loop go on to the next producing unit after
                        // a failure.
                        try
                        {
                            PackageDataOnProducingUnit(producingUnit, packagingSettings.WeeksPerCalculation);
                        }
                        catch (Exception ex)
                        {
                            log.Error("Error in DataPackagingService.PackageData on producingunit " + producingUnit.ID.ToString() + ": " + ex.Message, MethodBase.GetCurrentMethod().Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in DataPackagingService.PackageData: " + ex.Message, MethodBase.GetCurrentMethod().Name);
            }
        }

        public void PackageDataOnProducingUnit(IRSProxyItem producingUnit, int maxWeeks)
        {
            //see what weeks need to be pushed out
            var intervalsNeedingCalc = GetIntervalsToCalculate(producingUnit);

            // Only successful saves are counted, so failed intervals do not use up the limit. For
            // example, with maxWeeks 2 and intervals A (fails), B and C, the loop returns after C.
            int weeks = 0;
            foreach (var package in intervalsNeedingCalc)
            {
                try
                {
                    package.CalculateAndSave(dataModel, reportModel);

                    log.Information("DataPackage calculated for ProducingUnit: " + producingUnit.ID.ToString() + " IntervalStart: " + package.IntervalStart.ToString() + " IntervalEnd: " + package.IntervalEnd.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

                    weeks++;
                    // With maxWeeks at zero or below, the method returns after the first
                    // successful save.
                    if (weeks >= maxWeeks)
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error in DataPackagingService.PackageDataOnProducingUnit on producingunit " + producingUnit.ID.ToString() + " dates " + package.IntervalStart.ToString() + " - " + package.IntervalEnd.ToString() + ": " + ex.Message, MethodBase.GetCurrentMethod().Name);
                }
            }
        }
    }
}
