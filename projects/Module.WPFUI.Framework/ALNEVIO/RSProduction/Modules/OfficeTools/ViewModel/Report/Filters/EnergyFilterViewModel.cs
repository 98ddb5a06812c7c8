/*
 * Energy report filter: it takes the first source item, finds the most recently applied
 * time-interval filter on it, and loads energy data for that filter's selected range and for the
 * item's power sources and producing units, using an IPowerCalculator resolved from the container.
 * The last loaded range and ID sets are kept in fields so a new load is requested only when the
 * range or either ID set has changed. The loaded data becomes the item's payload and the only
 * entry in FilteredSource. Changing IncludeEmptyIntervals reruns the filter through ExecuteFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    /// <summary>
    /// energy filter view model
    /// </summary>
    public class EnergyFilterViewModel : FilterViewModelBase
    {
        #region Private member variables

        bool _includeEmptyIntervals = false;
        /// <summary>
        /// Range of the last load; the start is stored already truncated to the whole minute, so it
        /// compares equal to the next truncated selection.
        /// </summary>
        DateTime _startDate;
        DateTime _endDate;
        /// <summary>
        /// IDs used in the last load, compared by count and by membership to decide whether the
        /// cache has expired.
        /// </summary>
        HashSet<Guid> filterMeasurePointsCache = new HashSet<Guid>();
        HashSet<Guid> filterPowerSourcesCache = new HashSet<Guid>();

        #endregion


        #region Public properties

        /// <summary>
        /// Name of the filter
        /// </summary>
        public override string Name
        {
            get { return "EnergyFilterViewModel"; }
        }

        /// <summary>
        /// Include empty time intervals in energy data filter
        /// </summary>
        [FilterSetting]
        [System.ComponentModel.Category("Data")]
        public bool IncludeEmptyIntervals
        {
            get { return _includeEmptyIntervals; }
            set
            {
                // Assigning the same value does nothing, so the filter is not rerun needlessly.
                if (_includeEmptyIntervals != value)
                {
                    _includeEmptyIntervals = value;
                    ExecuteFilter();
                    NotifyPropertyChangedGUI(() => IncludeEmptyIntervals);
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// EnergyFilterViewModel constructor
        /// </summary>
        /// <param name="container"></param>
        /// <param name="dispatcherHelper"></param>
        /// <param name="item"></param>
        /// <param name="context"></param>
        public EnergyFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper,
            IRSProxyItem item, RenderContext context) 
            : base(container, dispatcherHelper, item, context, true)
        {
            // The compact size is applied only to a backend instance flagged as new; otherwise the
            // size is left as it is.
            if (HasBackend)
            {
                // if it's a new filter, make it smaller
                if (BackendInstance.IsNew)
                {
                    this.Width = 150;
                    this.Height = 50;
                    this.BorderThickness = new Thickness(1);
                    this.CornerRadius = new System.Windows.CornerRadius(2);
                }
            }
        }

        #endregion


        #region Protected methods

        /// <summary>
        /// Apply filter
        /// </summary>
        protected override void ApplyFilter()
        {
            // Only the first element of Source is used.
            CalculateReportData(new ReportDataItem(Source.FirstOrDefault()));
        }

        /// <summary>
        /// CalculateReportData
        /// </summary>
        /// <param name="dataItem"></param>
        private void CalculateReportData(ReportDataItem dataItem)
        {
            ////////////////////////////////////
            // Get Start Date, End Date and ID
            ////////////////////////////////////
            List<string> timeIntervalFilters = new List<string>() {
                "Time interval filter with datasource",
                "Collapsible Time interval filter with datasource"
                };

            // LastOrDefault picks the last matching entry in AppliedFilters by name; if none
            // matches, the method returns and FilteredSource keeps its previous value.
            var lastAppliedTimeFilter = dataItem.AppliedFilters.LastOrDefault(x => timeIntervalFilters.Contains(x.Name));
            if (lastAppliedTimeFilter == null)
                return;
            // These are dynamic, so the member names are resolved at runtime and a missing member
            // fails only when it is reached.
            dynamic lastTimeFilter = lastAppliedTimeFilter.TimeFilter;
            dynamic selStartDate = lastTimeFilter.SelectionStartDate;
            dynamic selEndDate = lastTimeFilter.SelectionEndDate;

            HashSet<Guid> newFilterPowerSourcesCache = new HashSet<Guid>();
            HashSet<Guid> newFilterMeasurePointsCache = new HashSet<Guid>();
            bool expiredFilterCache = false;

            ////////////////////////////////////
            // truncating startDate to the full minute
            ////////////////////////////////////
            selStartDate = selStartDate.AddTicks(-(selStartDate.Ticks % TimeSpan.TicksPerMinute));

            /////////////////////////////////////////////////
            // Updating filter values
            /////////////////////////////////////////////////
            if (selEndDate != _endDate || selStartDate != _startDate)
                expiredFilterCache = true;

            // The membership loops below detect only added IDs, so this count check catches
            // removals; for example, cache {A,B} and new {A} adds nothing new, but the counts 2
            // and 1 differ.
            if (this.filterPowerSourcesCache.Count != dataItem.Field1.PowerSource[0].Count
                || this.filterMeasurePointsCache.Count != dataItem.Field1.ProducingUnits[0].Count)
                expiredFilterCache = true;

            // Only the first element of each list is read.
            foreach (dynamic powerSource in dataItem.Field1.PowerSource[0])
            {
                newFilterPowerSourcesCache.Add(powerSource.ID);
                if (this.filterPowerSourcesCache.Contains(powerSource.ID) == false)
                    expiredFilterCache = true;
            }
            foreach (dynamic producingUnit in dataItem.Field1.ProducingUnits[0])
            {
                newFilterMeasurePointsCache.Add(producingUnit.ID);
                if (this.filterMeasurePointsCache.Contains(producingUnit.ID) == false)
                    expiredFilterCache = true;
            }

            // When nothing has changed, Payload and FilteredSource are left as they were.
            if (expiredFilterCache)
            {
                _endDate = selEndDate;
                _startDate = selStartDate;

                // The freshly built sets replace the cache, so IDs that were removed do not
                // linger.
                this.filterMeasurePointsCache = newFilterMeasurePointsCache;
                this.filterPowerSourcesCache = newFilterPowerSourcesCache;

                bool reloadEnergyData = true;
                
                TimeSpan interval = _endDate - _startDate;

                // Ranges longer than seven days pass false as the reload flag.
                if (interval.TotalDays > 7)
                    reloadEnergyData = false;

                // The step in minutes is the range in days rounded up, capped at 60; for example,
                // 2.5 days gives a 3-minute step, and 90 days gives 60.
                double TotalMinutes = Math.Min(Math.Ceiling(interval.TotalDays), 60);

                /////////////////////////////////////////////////
                // Send Request With Given Start Date, End Date and ID
                /////////////////////////////////////////////////
                IPowerCalculator data = container.Resolve<IPowerCalculator>();

                /////////////////////////////////////////////////
                // populate Data Collection of Object DataLogger
                /////////////////////////////////////////////////
                data.LoadEnergyData(_startDate, _endDate,
                                    TimeSpan.FromMinutes(TotalMinutes),
                                    reloadEnergyData,
                                    this.filterMeasurePointsCache,
                                    this.filterPowerSourcesCache);

                // The calculator's data becomes the payload, and this single item replaces the
                // filtered output.
                dataItem.Payload = data.Data;
                FilteredSource = new List<ReportDataItem>() { dataItem };
            }
        }

        #endregion
    }
}
