/*
 * Holds the time range for a timeline filter. When the filter is applied, it scans every dimension
 * interval of every source item and takes the earliest start and the latest end. It publishes
 * these as PeriodStart and PeriodEnd, then raises change notifications for both bounds and Data
 * through the dispatcher. The period setters stop the end from equalling the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class TimeLineFilterViewModel : FilterViewModelBase
    {
        public TimeLineFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context, true)
        {
            // The default size is set only for new backend instances; existing instances keep the
            // size they already have.
            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    Width = 150;
                    Height = 50;
                }
            }

            Data = new List<TimeLineInterval>();

            ViewIsLoaded = true;
        }

        #region overrides
        public override string Name
        {
            get
            {
                return "TimeLine";
            }
        }
        #endregion

        #region View Properties

        DateTime periodStart;
        public DateTime PeriodStart
        {
            get => periodStart;
            set
            {
                periodStart = value;
                // If the current end is less than a minute after the new start, or before it, the
                // end moves to one day after the start. For example, a start of 08:00 with an end
                // of 08:00:30 gives an end of 08:00 the next day.
                if ((PeriodEnd - PeriodStart).TotalSeconds < 60)
                    PeriodEnd = PeriodStart.AddDays(1);
            }
        }

        DateTime periodEnd;
        public DateTime PeriodEnd
        {
            get => periodEnd;
            set
            {
                // An end equal to the start is ignored, so the previous end stays in place.
                if (value != PeriodStart)
                    periodEnd = value;
            }
        }
        public IEnumerable<TimeLineInterval> SelectedItems { get; set; }

        #endregion

        #region View Methods

        protected override void ApplyFilter()
        {
            if (Source == null || Source.Count() == 0)
                return;

            DateTime? tempMin = null;
            DateTime? tempMax = null;

            foreach (var item in Source)
            {
                foreach (var dimensionInterval in item.DimensionIntervals)
                {
                    // Tracks the earliest start and latest end across all items. For example,
                    // intervals 08:00–09:00 and 10:00–12:00 give 08:00 and 12:00.
                    if (tempMin == null || dimensionInterval.StartTime < tempMin)
                        tempMin = dimensionInterval.StartTime;

                    if (tempMax == null || dimensionInterval.EndTime > tempMax)
                        tempMax = dimensionInterval.EndTime;
                }
            }

            // Both stay null when no item has any dimension interval, and the period is left
            // unchanged.
            if (tempMin == null || tempMax == null)
                return;

            // Start is assigned first because its setter may move the end, and the next line then
            // overwrites the end with the real maximum.
            PeriodStart = tempMin.Value;
            PeriodEnd = tempMax.Value;
            Data = new List<TimeLineInterval>();
            dispatcherHelper.Invoke(() =>
            {
                NotifyPropertyChangedGUI(() => PeriodStart);
                NotifyPropertyChangedGUI(() => PeriodEnd);
                NotifyPropertyChangedGUI(() => Data);
            });
        }
        #endregion

        public double GridTotalHeight { get; set; }
        public List<TimeLineInterval> Data { get; set; }
    }
}
