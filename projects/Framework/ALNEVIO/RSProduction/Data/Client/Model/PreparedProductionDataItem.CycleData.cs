/*
 * Fills a prepared data item's cycle fields when the producing unit is a pulse producing unit; any
 * other unit only gets cycle signal stop handling disabled.
 */
using System;
using Library.DataProxy.Model;
using System.Windows;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PreparedProductionDataItem
    {
        /// <summary>
        /// producingUnit is dynamic, so its members are resolved at runtime and a missing member
        /// fails there.
        /// </summary>
        private static void AddCycleData(dynamic producingUnit, IReportModelCache model, DateTime intervalStart, DateTime intervalEnd, Guid producingUnitID, PreparedProductionDataItem dataItem)
        {
            if (producingUnit.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSPulseProducingUnit)
            {
                dataItem.PulseProducingUnit = true;
                // Cycles come from the report model for the given interval and producingUnitID,
                // not from producingUnit itself.
                dataItem.PreparedCycles = GetCyclesFromReportModel(model, intervalStart, intervalEnd, producingUnitID);
                dataItem.DefaultLongestCycleTime = producingUnit.DefaultLongestCycleTime;
                dataItem.DefaultOptimalCycleTime = producingUnit.DefaultOptimalCycleTime;
                dataItem.DefaultUnitsPerCycle = producingUnit.DefaultUnitsPerCycle;
            }
            else
            {
                // Cycles and cycle defaults are left unset for units that are not pulse producing
                // units.
                dataItem.DisableCycleSignalStopHandling = true;
            }
        }
    }
}
