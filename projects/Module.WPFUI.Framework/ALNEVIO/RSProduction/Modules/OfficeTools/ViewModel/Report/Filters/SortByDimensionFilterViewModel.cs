/*
 * Reorders report data items either by dimension (group sort key, data point or group caption) or
 * by time, in a direction the user picks. ApplyFilter passes a copy of Source to SortRecursive,
 * which walks the nested ReportDataItems and calls Sort on each level. SortOnBottomLevel decides
 * whether parent levels are reordered or only the leaf lists. The direction lives in one integer
 * that is shared by SelectedSorting, which the UI binds to, and by SortBySettingType, the stored
 * string setting. SortByDimension and GroupByTime are two views of one flag.
 */
using GalaSoft.MvvmLight.CommandWpf;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class SortByDimensionFilterViewModel : FilterViewModelBase
    {
        IReportModel _reportModel;
        ObservableCollection<SortingDirectionItem> _sortingDirection;
        /// <summary>
        /// The report model is kept only when a backend exists. A new backend instance gets a
        /// default 160x120 size and starts in dimension mode; otherwise _sortByDimension stays
        /// false, which is time mode, until SortByDimension is set.
        /// </summary>
        public SortByDimensionFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IReportModel reportModel, IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context, true)
        {
            if (HasBackend)
            {
                _reportModel = reportModel;
                if (BackendInstance.IsNew)
                {
                    Height = 120;
                    Width = 160;
                    _sortByDimension = true;
                }
            }
        }

        [SLPropertyGrid.Browsable(false)]
        public ObservableCollection<SortingDirectionItem> SortingDirection
        {
            get
            {
                // The list is built on first read, so the language strings are resolved at that
                // point. Type 0 is ascending and 1 is descending, which are the values sortingType
                // holds.
                if (_sortingDirection == null)
                {
                    _sortingDirection = new ObservableCollection<SortingDirectionItem>()
                    {
                        new SortingDirectionItem()
                        {
                            Name=env.GetLanguageString("SORT_ASCENDING:sv-SE|Stigande|en-EN|Ascending", true),
                            Type=0
                        },
                        new SortingDirectionItem()
                        {
                            Name=env.GetLanguageString("SORT_DESCENDING:sv-SE|Fallande|en-EN|Descending", true),
                            Type=1
                        }
                    };
                }

                return _sortingDirection;
            }
        }

        [SLPropertyGrid.Browsable(false)]
        public SortingDirectionItem SelectedSorting
        {
            get
            {
                // This returns null when sortingType matches no entry, for example after
                // SortBySettingType is set to "2". Sort then returns null.
                return SortingDirection.Where(x => x.Type == sortingType).FirstOrDefault();
            }
            set
            {
                if (value.Type != sortingType)
                {
                    sortingType = value.Type;
                    // The filter is re-run on the calling thread first, and only then are both
                    // notifications sent through dispatcherHelper.
                    ExecuteFilter();
                    dispatcherHelper.Invoke(() =>
                    {
                        NotifyPropertyChanged(() => SelectedSorting);
                        NotifyPropertyChanged(() => SortBySettingType);
                    });
                }
            }
        }

        bool _sortByDimension;
        [SLPropertyGrid.Browsable(false)]
        [FilterSetting]
        public bool SortByDimension
        {
            get { return _sortByDimension; }
            set
            {
                if (_sortByDimension != value)
                {
                    _sortByDimension = value;
                    NotifyPropertyChangedGUI(() => SortByDimension);
                    // GroupByTime is derived from the same field, so it must be raised together
                    // with SortByDimension.
                    NotifyPropertyChangedGUI(() => GroupByTime);
                }

            }
        }

        [SLPropertyGrid.Browsable(false)]
        public bool GroupByTime
        {
            // When this is true, Sort orders items by time instead of by dimension.
            get { return !_sortByDimension; }
           
        }

        public override string Name
        {
            get
            {
                return "Sort by dimension";
            }
        }

        /// <summary>
        /// Specifies sort direction, 0 = Ascending, 1 = Descending
        /// </summary>
        int sortingType = 0;
        [FilterSetting]
        public string SortBySettingType
        {
            get { return sortingType.ToString(); }
            set
            {
                // int.Parse throws on non-numeric text. Nothing checks the range, so any integer
                // is accepted here. Unlike SelectedSorting, this setter does not call
                // ExecuteFilter.
                if (sortingType != int.Parse(value))
                {
                    sortingType = int.Parse(value);
                    NotifyPropertyChangedGUI(() => SelectedSorting);
                    NotifyPropertyChangedGUI(() => SortBySettingType);
                }
            }
        }

        [FilterSetting]
        public bool SortByDataPoint
        {
            get;
            set;
        }

        /// <summary>
        /// True by default: parent levels keep their incoming order and only the lists that have no
        /// children are sorted.
        /// </summary>
        bool _sortOnBottomLevel = true;
        [FilterSetting]
        public bool SortOnBottomLevel
        {
            get
            {
                return _sortOnBottomLevel;
            }
            set
            {
                if (_sortOnBottomLevel != value)
                {
                    _sortOnBottomLevel = value;
                    NotifyPropertyChangedGUI(() => SortOnBottomLevel);
                }
            }
        }

        /// <summary>
        /// Returns null when no direction matches. In dimension mode the key is GroupSortKey if any
        /// item has one, otherwise DataPoint when SortByDataPoint is set, otherwise GroupCaption.
        /// Items whose key is null come first when ascending.
        /// </summary>
        private List<ReportDataItem> Sort(List<ReportDataItem> items)
        {
            List<ReportDataItem> sorted = null;
            if (SelectedSorting != null)
            {
                if (_sortByDimension)
                {
                    if (items.Count(x => x.GroupSortKey != null) > 0)
                    {
                        if (SelectedSorting.Type == 0)
                        {
                            sorted = items.OrderBy(x => x.GroupSortKey).ToList();

                        }
                        else
                        {
                            sorted = items.OrderByDescending(x => x.GroupSortKey).ToList();
                        }
                    }
                    else if (SortByDataPoint)
                    {
                        if (SelectedSorting.Type == 0)
                        {
                            sorted = items.OrderBy(x => x.DataPoint).ToList();

                        }
                        else
                        {
                            sorted = items.OrderByDescending(x => x.DataPoint).ToList();
                        }
                    }
                    else
                    {
                        if (SelectedSorting.Type == 0)
                        {
                            sorted = items.OrderBy(x => x.GroupCaption).ToList();

                        }
                        else
                        {
                            sorted = items.OrderByDescending(x => x.GroupCaption).ToList();
                        }
                    }
                    // When any caption contains a backslash, the list is re-sorted by GroupEntity
                    // caption and then by caption. The second key is always ascending: with
                    // descending order, entity "B" comes before "A", but the captions inside "B"
                    // still run from A to Z.
                    if (items.Any(x => x?.GroupCaption != null && x.GroupCaption.Contains("\\")))
                    {
                        if (SelectedSorting.Type == 0)
                        {
                            sorted = sorted.OrderBy(x => x.GroupEntity?.Caption).ThenBy(x => x.GroupCaption).ToList();
                        }
                        else
                        {
                            sorted = sorted.OrderByDescending(x => x.GroupEntity?.Caption).ThenBy(x => x.GroupCaption).ToList();
                        }
                    }

                }
                else
                {
                    if (SelectedSorting.Type == 0)
                    {
                        // In time mode, ascending uses each item's earliest interval StartTime and
                        // descending uses its latest. An item with no intervals falls back to
                        // Date, and an empty interval list yields the default StartTime.
                        sorted = items.OrderBy(x => x.DimensionIntervals != null ? x.DimensionIntervals.OrderBy(y => y.StartTime).Select(y => y.StartTime).FirstOrDefault() : x.Date).ToList();

                    }
                    else
                    {
                        sorted = items.OrderByDescending(x => x.DimensionIntervals != null ? x.DimensionIntervals.OrderByDescending(y => y.StartTime).Select(y => y.StartTime).FirstOrDefault() : x.Date).ToList();
                    }
                }
            }
            return sorted;


        }

        /// <summary>
        /// The sum counts the children on this level. For example, one item with three children
        /// plus one item with null children gives 3, so the code recurses and skips the null item.
        /// A sum of 0 means a leaf level, which is sorted directly.
        /// </summary>
        public List<ReportDataItem> SortRecursive(List<ReportDataItem> items)
        {
            if (items.Sum(x => x.ReportDataItems == null ? 0 : x.ReportDataItems.Count) == 0)
            {
                return Sort(items);
            }
            else
            {
                List<ReportDataItem> groups;
                if (_sortOnBottomLevel)
                {
                    groups = items;
                }
                else
                {
                    groups = Sort(items);
                }
                foreach (var group in groups)
                {
                    if (group.ReportDataItems != null)
                        group.ReportDataItems = SortRecursive(group.ReportDataItems);
                }
                return groups;
            }
        }



        protected override void ApplyFilter()
        {
            if (Source != null)
            {
                // ToList copies only the top-level list; the nested lists are replaced in place by
                // SortRecursive.
                FilteredSource = SortRecursive(Source.ToList());
            }
            else
            {
                FilteredSource = null;
            }
        }
        public class TimeInterval
        {
            public int Type { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// One entry of the direction list. Type is the value copied into sortingType when this
        /// entry is selected.
        /// </summary>
        public class SortingDirectionItem
        {
            public string Name { get; set; }
            public int Type { get; set; }
        }
    }
}
