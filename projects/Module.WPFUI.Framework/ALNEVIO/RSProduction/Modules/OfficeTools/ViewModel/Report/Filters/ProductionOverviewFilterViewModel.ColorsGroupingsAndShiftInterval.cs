// The production overview filter's constructor, the colours of its bars, the time groupings, the
// switches that thin out large spans, the shift bars, and ApplyFilter, which turns the report items
// into measure points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ProductionOverviewFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Fixed bar colours, set per instance and never changed here. Several bars share one
        /// colour: green for good and OEE, orange for rework and performance loss, red for bad and
        /// availability loss.
        /// </summary>
        private readonly Color goodColor = Colors.Green;
        private readonly Color badColor = Colors.Red;
        private readonly Color scrapColor = Colors.OrangeRed;
        private readonly Color reworkColor = Colors.Orange;
        private readonly Color oeeColor = Colors.Green;
        private readonly Color qualityLossColor = Colors.Gold;
        private readonly Color performanceLossColor = Colors.Orange;
        private readonly Color availabiltyLossColor = Colors.Red;
        private readonly Color microstopColor = Colors.LightGray;
        private readonly Color finishedGreen = Colors.MediumSeaGreen;
        private readonly Color ongoingBlue = Colors.DodgerBlue;
        /// <summary>
        /// Colour given to every shift bar by GetShiftInterval.
        /// </summary>
        private readonly Color shiftColor = Colors.SteelBlue;

        /// <summary>
        /// Order matches each grouping's position in the list, 0 to 7. Hours is set only for the
        /// hour and day groupings, so Week, Month and Quarter keep the property's default.
        /// </summary>
        private readonly List<TimeGrouping> allGroupings = new List<TimeGrouping>
        {
            new TimeGrouping { Name = "Automatic", Order = 0, IntervalType = IntervalType.Automatic },
            new TimeGrouping { Name = "1 h", Order = 1, Hours = 1, IntervalType = IntervalType.Hour },
            new TimeGrouping { Name = "4 h", Order = 2, Hours = 4, IntervalType = IntervalType.Hour },
            new TimeGrouping { Name = "8 h", Order = 3, Hours = 8, IntervalType = IntervalType.Hour },
            new TimeGrouping { Name = "Day", Order = 4, Hours = 24, IntervalType = IntervalType.Day },
            new TimeGrouping { Name = "Week", Order = 5, IntervalType = IntervalType.Week },
            new TimeGrouping { Name = "Month", Order = 6, IntervalType = IntervalType.Month },
            new TimeGrouping { Name = "Quarter", Order = 7, IntervalType = IntervalType.Quarter }
        };
        private TimeGrouping selectedGrouping;
        private List<TimeGrouping> availableTimeGroupings;
        private List<ProductionOverviewMeasurePoint> measurePoints = new List<ProductionOverviewMeasurePoint>();
        private bool microStopsVisible;

        /// <summary>
        /// Starts on the first grouping, Automatic, and offers a separate list made by ToList, so
        /// replacing or changing AvailableTimeGroupings leaves allGroupings untouched.
        /// </summary>
        public ProductionOverviewFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            selectedGrouping = allGroupings[0];
            availableTimeGroupings = allGroupings.ToList();
        }

        public override string Name
        {
            get { return "Production overview"; }
        }

        /// <summary>
        /// These four switches are plain auto properties: setting one raises no change notice and
        /// does not rerun the filter.
        /// </summary>
        public bool DisableWorkTimes { get; set; }
        public bool DisableStops { get; set; }
        public bool DisableOperatorWorkTimes { get; set; }
        public bool DisableShifts { get; set; }

        /// <summary>
        /// Marked as a filter setting, but its setter neither notifies nor reruns the filter.
        /// </summary>
        [FilterSetting]
        public bool MicroStopsVisible
        {
            get { return microStopsVisible; }
            set { microStopsVisible = value; }
        }

        public TimeGrouping SelectedGrouping
        {
            get { return selectedGrouping; }
            set
            {
                // Setting the current grouping again is ignored. A new one notifies the view and
                // then asks for a new run through ExecuteFilter.
                if (selectedGrouping != value)
                {
                    selectedGrouping = value;
                    NotifyPropertyChangedGUI(() => SelectedGrouping);
                    ExecuteFilter();
                }
            }
        }

        public List<TimeGrouping> AvailableTimeGroupings
        {
            get { return availableTimeGroupings; }
            // Notifies on every set, equal value or not, and unlike SelectedGrouping does not
            // rerun the filter.
            set { availableTimeGroupings = value; NotifyPropertyChangedGUI(() => AvailableTimeGroupings); }
        }

        /// <summary>
        /// One measure point per report item with the bars of its span; the view draws these.
        /// </summary>
        public List<ProductionOverviewMeasurePoint> MeasurePoints
        {
            get { return measurePoints; }
        }

        protected override void ApplyFilter()
        {
            // The rows go on unchanged. Only items with at least one dimension interval feed the
            // measure points, and a null or empty selection gives an empty list without calling
            // GenerateData.
            FilteredSource = Source;
            var source = Source == null ? new List<ReportDataItem>() : Source.Where(x => x.DimensionIntervals.Any()).ToList();
            measurePoints = source.Count > 0 ? GenerateData(source) : new List<ProductionOverviewMeasurePoint>();
            // The list is replaced rather than changed in place, so the view sees new points only
            // through this notice.
            NotifyPropertyChangedGUI(() => MeasurePoints);
        }

        /// <summary>
        /// Clips the shift to the range. A shift with no end, or one ending after endTime, stops at
        /// endTime, and one starting before startTime starts there. Example: for the range 06:00 to
        /// 18:00 and an open shift from 14:00, the bar starts at 14:00 and lasts 3:59:59.999, since
        /// one millisecond comes off the end. The values are dynamic, so the comparisons and
        /// AddMilliseconds are bound at run time.
        /// </summary>
        private TimeLineInterval GetShiftInterval(DateTime startTime, DateTime endTime, dynamic shiftInstance)
        {
            dynamic intervalEnd = shiftInstance.IntervalEnd;
            if (intervalEnd == null || intervalEnd > endTime) intervalEnd = endTime;
            dynamic intervalStart = shiftInstance.IntervalStart;
            if (intervalStart < startTime) intervalStart = startTime;

            var interval = new TimeLineInterval()
            {
                Date = intervalStart,
                Duration = intervalEnd.AddMilliseconds(-1) - intervalStart,
                Caption = shiftInstance.Caption,
                EditItem = shiftInstance,
                VisualItem = shiftInstance,
                Color = shiftColor,
                Group = env.GetLanguageString("PRODUCTIONOVERVIEW_SHIFT_GROUPHEADER", true),
                Type = TimeLineIntervalType.Shift
            };
            // The tooltip repeats the caption.
            interval.ToolTip = interval.Caption;
            return interval;
        }
    }
}
