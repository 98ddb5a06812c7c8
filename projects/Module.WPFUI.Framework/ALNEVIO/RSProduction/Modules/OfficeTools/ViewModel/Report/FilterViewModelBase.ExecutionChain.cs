/*
 * Builds and runs a tree of filter view models, and compares report item lists. ExecuteChain first
 * snapshots this filter and all its descendants into ExecutionItem nodes, then executes each
 * filter and passes its FilteredSource to its children as their Source before running them.
 * Siblings run one after another when there is a single child or env.IsServer is true; otherwise
 * they run in parallel tasks. The ToBeExecuted and IsBusy flags mark filters while a run is
 * pending. A recursive diff of report item lists and the replacement of the RequestFilterExecution
 * handler sit alongside.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public abstract partial class FilterViewModelBase : ReportItemViewModelBase, IFilterViewModel
    {
        #region Private methods
        /// <summary>
        /// Generates a diff list between old and new source recursively.
        /// </summary>
        /// <param name="oldSource">The old list.</param>
        /// <param name="newSource">The new list.</param>
        private List<DiffReportDataItem> GenerateDiffSource(List<ReportDataItem> oldSource, List<ReportDataItem> newSource)
        {
            var retVal = new List<DiffReportDataItem>();

            // When the old list is null or empty, every new item is reported as added. When both
            // lists are null or empty, the result is empty.
            if (oldSource != null && oldSource.Count > 0)
            {
                newSource = newSource ?? new List<ReportDataItem>();

                // Loop through all the items of the previous, compare to the next.

                for (var i = 0; i < oldSource.Count; i++)
                {
                    var oldItem = oldSource[i];

                    // Items are matched with AreEqual, not by reference, and the first match in
                    // the new list wins.
                    var newItem = newSource.FirstOrDefault(x => AreEqual(x, oldItem));

                    if (newItem == null)
                        retVal.Add(new DiffReportDataItem(oldItem, DiffReportDataItem.DiffTypes.deleted));
                    else
                    {
                        // The item wraps the new data and starts as notchanged. It is only kept if
                        // something below marks it changed, so unchanged matches never appear in
                        // the result.
                        var diffItem = new DiffReportDataItem(newItem, DiffReportDataItem.DiffTypes.notchanged, false);
                        diffItem.DiffReportItems = GenerateDiffSource(oldItem.ReportDataItems, newItem.ReportDataItems);

                        // The check below reads the DimensionIntervals and
                        // RemovedDimensionIntervals of diffItem after this call.
                        DiffDimensionIntervals(diffItem, oldItem.DimensionIntervals.ToList(), newItem.DimensionIntervals.ToList());

                        // For example, an item whose children and intervals all match is still
                        // reported as changed if its GroupEntityLastModifiedDate differs.
                        if (diffItem.DiffReportItems.Count > 0 || diffItem.DimensionIntervals.ToList().Count > 0
                            || diffItem.RemovedDimensionIntervals.Count > 0 || diffItem.GroupEntityLastModifiedDate != oldItem.GroupEntityLastModifiedDate)
                        {
                            diffItem.DiffType = DiffReportDataItem.DiffTypes.changed;
                            retVal.Add(diffItem);
                        }
                    }
                }

                // Look for new items.

                retVal.AddRange(
                    newSource
                        .Where(x => oldSource.FirstOrDefault(y => AreEqual(y, x)) == null)
                        .Select(x => new DiffReportDataItem(x, DiffReportDataItem.DiffTypes.added, true))
                );
            }
            else if (newSource != null && newSource.Count > 0)
            {
                retVal.AddRange(newSource.Select(x => new DiffReportDataItem(x, DiffReportDataItem.DiffTypes.added, true)));
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Requests execution of filter. Source must be set prior.
        /// </summary>
        public void ExecuteChain()
        {
            // The whole tree is built before anything runs, so children added during execution are
            // not part of this run.
            ExecutionItem execList = GetExecutionList(this);

            ExecuteChain(execList);
        }

        /// <summary>
        /// Executes list of viewmodels.
        /// </summary>
        /// <param name="item">Item.</param>
        private void ExecuteChain(ExecutionItem item)
        {
            // Streamline execution of single filter.

            if (!item.Filter.DisableFilterExecution)
            {
                // Mark item for execution and visualize busy-ness.

                item.Filter.ToBeExecuted = true;
                item.Filter.IsBusy = true;

                // The children read FilteredSource as soon as this call returns.
                item.Filter.Execute(false);

                // Define batch execution for children

                if (item.Children.Count > 0)
                {
                    foreach (var child in item.Children)
                    {
                        // Every child receives the same FilteredSource reference.
                        child.Filter.Source = item.Filter.FilteredSource;
                    }

                    if (item.Children.Count == 1) // Execute single.
                    {
                        ExecuteChain(item.Children[0]);
                    }
                    else if (env.IsServer)
                    {
                        foreach (var child in item.Children)
                        {
                            ExecuteChain(child);
                        }
                    }
                    else
                    {
                        // WaitAll blocks until every child subtree has finished. An exception in
                        // any child is rethrown here as an AggregateException, so the flags below
                        // are not reset for this item.
                        System.Threading.Tasks.Task.WaitAll(item.Children.Select(x => Task.Factory.StartNew(() =>
                        {
                            ExecuteChain(x);
                        })).ToArray());
                    }
                }
            }

            // Remove execution markings.

            item.Filter.ToBeExecuted = false;
            // These flags are also reset when DisableFilterExecution skipped the work.
            item.Filter.IsBusy = false;
        }

        /// <summary>
        /// Gets the execution list.
        /// </summary>
        private ExecutionItem GetExecutionList(FilterViewModelBase filter)
        {
            ExecutionItem thisItem = new ExecutionItem(filter);

            foreach (var child in filter.GetChildren())
            {
                // Descendants are flagged while the tree is built, so the whole pending subtree
                // shows as waiting before the root starts.
                child.ToBeExecuted = true;
                thisItem.Children.Add(GetExecutionList(child));
            }

            return thisItem;
        }

        public virtual List<FilterViewModelBase> GetChildren()
        {
            // A non-empty list is copied, so changes to ChildFilters during a run do not affect
            // the iteration. An empty list is returned as is.
            return ChildFilters.Count == 0 ? ChildFilters : new List<FilterViewModelBase>(ChildFilters);
        }

        /// <summary>
        /// Replaces the execution delegate currently tied into the REQUESTFILTEREXECUTION event.
        /// </summary>
        /// <param name="method">Method that is called when the execution is requested.</param>
        public void SetRequestExecutionAction(EventHandler<RequestExecutionEventArgs> method)
        {
            // GetInvocationList returns an array, so handlers can be removed while looping over
            // it.
            if (RequestFilterExecution != null)
            {
                // Remove previous methods.

                foreach (var @delegate in RequestFilterExecution.GetInvocationList())
                {
                    try
                    {
                        RequestFilterExecution -= @delegate as EventHandler<RequestExecutionEventArgs>;
                    }
                    catch (Exception ex)
                    {
                        // A failed removal is only logged, and the loop moves on to the next
                        // handler.
                        env.Log.Warning("Failed filterexecution event disposal: " + ex.ToString(), "SetRequestExecutionAction");
                    }
                }
            }

            // Passing null just clears all existing handlers.
            if (method != null)
                RequestFilterExecution += method;
        }
    }
}
