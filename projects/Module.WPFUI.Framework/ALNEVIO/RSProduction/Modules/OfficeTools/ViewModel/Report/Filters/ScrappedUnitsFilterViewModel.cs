/*
 * Builds the scrapped-units report data. ApplyFilter walks every item in Source and recurses
 * through nested groups down to leaf items. For each leaf it asks the report model for its scraps,
 * passing the two signal flags, and shapes them by the filter settings. GroupByScrapReason takes
 * precedence and merges scraps by caption with summed values. Otherwise SingleScraps either
 * returns the raw scraps or one copy of the leaf carrying their total. The flattened list replaces
 * FilteredSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using System.ComponentModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ScrappedUnitsFilterViewModel : FilterViewModelBase
    {
        IReportModel _reportModel;
        IEnumerable<ReportDataItem> _selectedItems;
        private bool _singleScraps;
        private bool _onlyAddedBySignal;
        private bool _onlyNotAddedBySignal;
        /// <summary>
        /// Defaults to true, so per-reason grouping is active unless it is turned off; while it is
        /// on, SingleScraps has no effect.
        /// </summary>
        private bool _groupByScrapReason = true;

        public ScrappedUnitsFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            // Resolved once here and reused for every leaf lookup in CalculateReportData.
            _reportModel = container.Resolve<IReportModel>();
            if (HasBackend)
            {
                // Only a newly created backend gets this default size; existing ones keep their
                // stored dimensions.
                if (BackendInstance.IsNew)
                {
                    this.Width = 150;//give extra space for the checkboxes
                    this.Height = 50;
                }
            }
        }

        public override string Name
        {
            get { return "Scrapped unit categories"; }
        }

        [FilterSetting, Category("Data"), Description("Just output all scraps")]
        public bool SingleScraps
        {
            get { return _singleScraps; }
            set
            {
                // The equality guard raises a change notification only when the value actually
                // changes.
                if (_singleScraps != value)
                {
                    _singleScraps = value;
                    NotifyPropertyChangedGUI(() => SingleScraps);
                }
            }
        }

        [FilterSetting, Category("Data"), Description("Groups the data per scrap reason")]
        public bool GroupByScrapReason
        {
            get { return _groupByScrapReason; }
            set
            {
                if (_groupByScrapReason != value)
                {
                    _groupByScrapReason = value;
                    NotifyPropertyChangedGUI(() => GroupByScrapReason);
                }
            }
        }
        
        [FilterSetting, Category("Data"), Description("Only show scraps added by signal")]
        public bool OnlyAddedBySignal
        {
            get { return _onlyAddedBySignal; }
            set
            {
                if (_onlyAddedBySignal != value)
                {
                    _onlyAddedBySignal = value;
                    NotifyPropertyChangedGUI(() => OnlyAddedBySignal);
                }
            }
        }

        [FilterSetting, Category("Data"), Description("Only show scraps added by signal")]
        public bool OnlyNotAddedBySignal
        {
            get { return _onlyNotAddedBySignal; }
            set
            {
                if (_onlyNotAddedBySignal != value)
                {
                    _onlyNotAddedBySignal = value;
                    NotifyPropertyChangedGUI(() => OnlyNotAddedBySignal);
                }
            }
        }

        #region Overriden methods
        protected override void ApplyFilter()
        {
            // Results go into a fresh list that is assigned at the end, so a null Source yields an
            // empty FilteredSource rather than null.
            List<ReportDataItem> filteredSource = new List<ReportDataItem>();

            if (Source != null)
            {
                foreach (var dataItem in Source)
                {
                    filteredSource.AddRange(CalculateReportData(dataItem));
                }
            }

            FilteredSource = filteredSource;
        }

        private List<ReportDataItem> CalculateReportData(ReportDataItem dataItem)
        {
            // An item whose child list is null or empty is treated as a leaf. Group items
            // contribute only the concatenated results of their children, so the output has no
            // hierarchy left.
            if (dataItem.ReportDataItems != null && dataItem.ReportDataItems.Count > 0)
            {
                //this is a group, go a level deeper
                List<ReportDataItem> groupResult = new List<ReportDataItem>();
                foreach (var child in dataItem.ReportDataItems)
                {
                    groupResult.AddRange(CalculateReportData(child));
                }
                return groupResult;
            }
            else
            {
                //now this should be a component
                List<ReportDataItem> result = _reportModel.GetScraps(dataItem, OnlyAddedBySignal, OnlyNotAddedBySignal);
                if (GroupByScrapReason)
                {
                    // Grouping happens per leaf, so the same reason under two leaves gives two
                    // items. Example: captions A:1.24, A:2.0 and B:0.5 give A with DataPoint 3.24,
                    // DisplayPoint 3.2 and GroupSortKey 3. B gets 0.5, 0.5 and GroupSortKey 0,
                    // because Math.Round rounds halves to even by default.
                    return result
                       .GroupBy(scrap => scrap.GroupCaption)
                       .Select(g => new ReportDataItem
                       {
                           GroupCaption = g.FirstOrDefault().GroupCaption,
                           Color = g.FirstOrDefault().Color,                           
                           DisplayPoint = Math.Round(g.Sum(x => (double)x.DataPoint), 1),
                           DataPoint = g.Sum(x => (double)x.DataPoint),
                           GroupSortKey = Convert.ToInt32(Math.Round(g.Sum(x => (double)x.DataPoint)))
                       })
                       .ToList();
                }
                else
                {
                    // Only reached when grouping is off; returns the scraps exactly as the report
                    // model produced them.
                    if (SingleScraps)
                    {
                        return result;
                    }
                    else
                    {
                        // The leaf is copied rather than modified, so Source keeps its original
                        // values. With no scraps the total and display value are 0.
                        var data = new ReportDataItem(dataItem);
                        data.DataPoint = result.Sum(x => (double)x.DataPoint);
                        data.DisplayPoint = Math.Round(data.DataPoint, 1);
                        return new List<ReportDataItem>() { data };
                    }
                }                
            }
        }
        #endregion
    }
}
