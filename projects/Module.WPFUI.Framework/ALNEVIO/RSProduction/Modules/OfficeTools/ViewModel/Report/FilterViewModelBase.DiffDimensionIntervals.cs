/*
 * Computes the interval part of a report diff by matching old and new dimension intervals on
 * IntervalEntity.ID, storing changed and added intervals in DimensionIntervals and vanished ones
 * in RemovedDimensionIntervals.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public abstract partial class FilterViewModelBase : ReportItemViewModelBase, IFilterViewModel
    {
        private void DiffDimensionIntervals(DiffReportDataItem src, List<DimensionInterval> oldDims, List<DimensionInterval> newDims)
        {
            List<DimensionInterval> dimList = new List<DimensionInterval>();
            // With no old intervals, every new one counts as added, and DiffType changes only if
            // there is at least one.
            if (oldDims == null || oldDims.Count <= 0)
            {
                if (newDims != null && newDims.Count > 0)
                {
                    dimList.AddRange(newDims);
                    src.DiffType = DiffReportDataItem.DiffTypes.DifferentAttribute;
                }
                src.DimensionIntervals = dimList;
                return;
            }

            // A null new list is treated as empty, so each old interval ends up removed.
            if (newDims == null)
            {
                newDims = new List<DimensionInterval>();
            }

            for (int i = 0; i < oldDims.Count; i++)
            {
                var oldDim = oldDims[i];
                // Intervals whose IntervalEntity is null never match, so they count as removed
                // here and as added in the second loop.
                var retDim = newDims.FirstOrDefault(x => x.IntervalEntity != null && oldDim.IntervalEntity != null && x.IntervalEntity.ID == oldDim.IntervalEntity.ID);

                if (retDim == null)
                {
                    src.RemovedDimensionIntervals.Add(oldDim);
                    src.DiffType = DiffReportDataItem.DiffTypes.DifferentAttribute;
                    continue;
                }



                // Unchanged matches are dropped and the new version is kept; e.g. old {1,2} and
                // new {2 with a later end, 3} give removed [1] and list [2, 3].
                if (retDim.StartTime != oldDim.StartTime || retDim.EndTime != oldDim.EndTime)
                {
                    dimList.Add(retDim);
                }
            }

            for (int i = 0; i < newDims.Count; i++)
            {
                var newDim = newDims[i];
                var tmp = oldDims.FirstOrDefault(x => x.IntervalEntity != null && newDim.IntervalEntity != null && x.IntervalEntity.ID == newDim.IntervalEntity.ID);
                if (tmp == null)
                {
                    dimList.Add(newDim);
                }
            }

            src.DimensionIntervals = dimList;
        }
    }
}
