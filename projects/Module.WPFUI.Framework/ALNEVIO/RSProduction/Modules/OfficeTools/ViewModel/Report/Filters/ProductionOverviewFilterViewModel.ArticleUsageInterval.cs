/*
 * Turns one article usage record into a timeline interval clipped to the report window, coloured
 * by whether the usage is still running or has finished.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;



using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;

using White = System.Windows.Media.Color;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ProductionOverviewFilterViewModel : FilterViewModelBase
    {
        private TimeLineInterval GetArticleUsageInterval(
            DateTime startTime,
            DateTime endTime,
            dynamic articleUsage)
        {
            dynamic intervalEnd = articleUsage.IntervalEnd;
            // A missing end means the usage is still running, so its bar is stretched to the
            // window end.
            if (intervalEnd == null)
            {
                intervalEnd = endTime;
            }
            dynamic intervalStart;
            // A usage that began before the window is drawn from the window start instead, e.g. a
            // 06:00 start in a window from 08:00 is drawn from 08:00.
            if (articleUsage.IntervalStart < startTime)
            {
                intervalStart = startTime;
            } else
            {
                intervalStart = articleUsage.IntervalStart;
            }

            // One millisecond is taken off the end, so 08:00 to 10:00 gives a duration of
            // 1:59:59.999.
            var output = new TimeLineInterval()
            {
                Date = intervalStart,
                Duration = intervalEnd.AddMilliseconds(-1) - intervalStart,
                Caption = articleUsage.Caption,
                EditItem = articleUsage,
                VisualItem = articleUsage,
                OEEData = articleUsage.OEE,
                Group = env.GetLanguageString(
                    "PRODUCTIONOVERVIEW_INTERVAL_" +
                    articleUsage.MetaEntity.Caption.ToUpper()),
                Type = TimeLineIntervalType.ArticleWorkTime
            };
            // A linked article's caption replaces the usage caption, and the tooltip follows
            // whichever caption is set.
            if (articleUsage.Article != null)
            {
                output.Caption = articleUsage.Article.Caption;
            }
            output.ToolTip = output.Caption;
            // Reads the record's own end rather than the substituted one, so ongoing usages stay
            // blue.
            output.Color = articleUsage.IntervalEnd == null ? ongoingBlue : finishedGreen;
            return output;
        }
    }
}
