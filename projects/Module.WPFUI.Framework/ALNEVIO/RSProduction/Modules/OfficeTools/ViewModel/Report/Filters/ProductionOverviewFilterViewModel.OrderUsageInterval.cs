/*
 * Turns one dynamic order-usage record into a TimeLineInterval for the production overview,
 * clipped to the given window and coloured by whether the usage has ended.
 */
using System;

using GalaSoft.MvvmLight.Messaging;

using Prism.Regions;

using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.View;

using Telerik.Windows.Controls.ScheduleView;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ProductionOverviewFilterViewModel : FilterViewModelBase
    {
        private TimeLineInterval GetOrderUsageInterval(DateTime startTime, DateTime endTime, dynamic orderUsage)
        {
            dynamic intervallEnd = orderUsage.IntervalEnd;
            // An open usage has no IntervalEnd yet, so it is drawn up to the window end.
            if (intervallEnd == null) intervallEnd = endTime;

            dynamic intervalStart = orderUsage.IntervalStart;
            // Only the start is clipped to the window; an end later than endTime is kept.
            if (intervalStart < startTime) intervalStart = startTime;

            // Duration stops one millisecond short of the end, so 08:00 to 10:00 gives
            // 01:59:59.999.
            TimeLineInterval timeLineInterval = new TimeLineInterval()
            {
                Date = intervalStart,
                Duration = intervallEnd.AddMilliseconds(-1) - intervalStart,
                Caption = orderUsage.Caption,
                EditItem = orderUsage,
                VisualItem = orderUsage,
                OEEData = orderUsage.OEE,
                Group = env.GetLanguageString("PRODUCTIONOVERVIEW_INTERVAL_" + orderUsage.MetaEntity.Caption.ToUpper()),
                Type = TimeLineIntervalType.OrderWorkTime
            };

            if (orderUsage.Order != null)
            {
                // When an order exists its caption replaces the usage caption, falling back to the
                // article caption if empty.
                timeLineInterval.Caption = orderUsage.Order.Caption;
                if (string.IsNullOrEmpty(timeLineInterval.Caption) && orderUsage.Order.Article != null)
                    timeLineInterval.Caption = orderUsage.Order.Article.Caption;
            }

            timeLineInterval.ToolTip = timeLineInterval.Caption;
            timeLineInterval.Color = finishedGreen;
            // Checks the record's own IntervalEnd, not the substituted end, so ongoing usages show
            // blue.
            if (orderUsage.IntervalEnd == null) timeLineInterval.Color = ongoingBlue;

            return timeLineInterval;
        }
    }
}
