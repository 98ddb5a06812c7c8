/*
 * Fills this package from the report model, then finds the stored package for the same producing
 * unit and interval (or creates one), writes the serialized data with a calculation timestamp and
 * saves it.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Library.DataProxy.Model
{
    public partial class DataPackage
    {
        static string lockVariable = "";

        static Dictionary<Guid, DateTime> earliestDataLoaded = new Dictionary<Guid, DateTime>();

        public void CalculateAndSave(IDataModel dataModel, IReportModelCache reportModel)
        {
            dynamic prodUnit = dataModel.GetItem(ProducingUnitID);

            if (prodUnit != null)
            {
                CompressedBase.RunWithoutChangeRegistration(() =>
                {
                    PopulateDataFromReportModel(reportModel);
                });

                // An existing package matches only when both IntervalStart and IntervalEnd equal
                // this package's; the first match is reused.
                dynamic packageEntity = ((RSReferenceCollectionBase)prodUnit.DataPackages)
                    .FirstOrDefault(x => ((dynamic)x).IntervalStart == IntervalStart && ((dynamic)x).IntervalEnd == IntervalEnd);

                if (packageEntity == null)
                {
                    packageEntity = dataModel.CreateNew(global::DataRepositoryShared.RSEntityTypes.RSDataPackage);
                    packageEntity.IntervalStart = IntervalStart;
                    packageEntity.IntervalEnd = IntervalEnd;
                    packageEntity.ProducingUnit = prodUnit;
                }

                // Serialize runs after PopulateDataFromReportModel, so the stored data includes
                // the report values; Recalculate is cleared at the same time.
                packageEntity.Recalculate = false;
                packageEntity.Data = Serialize();
                packageEntity.CalculatedDate = RSDateTime.Now;

                dataModel.Save(packageEntity);
            }
            else
            {
                // If the producing unit is missing, nothing is populated or saved.
                throw new Exception("Producing unit not found");
            }
        }
    }
}
