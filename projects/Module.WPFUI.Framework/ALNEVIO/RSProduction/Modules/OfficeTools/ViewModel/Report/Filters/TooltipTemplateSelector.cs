/*
 * Chooses the tooltip template for a timeline interval by its Type, with one settable template for
 * each interval kind. Anything that is not a TimeLineInterval, and any type without a case, falls
 * back to OEETemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class TooltipTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OEETemplate { get; set; }
        public DataTemplate StopTemplate { get; set; }
        public DataTemplate OrderRunTemplate { get; set; }
        public DataTemplate ArticleRunTemplate { get; set; }
        public DataTemplate ShiftTemplate { get; set; }
        public DataTemplate ProducedTemplate { get; set; }
        public DataTemplate ScrapedTemplate { get; set; }
        public DataTemplate ReworkedTemplate { get; set; }
        public DataTemplate OperatorTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The 'as' cast gives null for other objects and for null items, and those skip the
            // switch.
            var timeLineInterval = item as TimeLineInterval;
            if (timeLineInterval != null)
            {
                // Each case returns directly; for example, a Stops interval gets StopTemplate and
                // a Reworks interval gets ReworkedTemplate.
                switch (timeLineInterval.Type)
                {
                    case TimeLineIntervalType.OEE: return OEETemplate;
                    case TimeLineIntervalType.Stops: return StopTemplate;
                    case TimeLineIntervalType.Reworks: return ReworkedTemplate;
                    case TimeLineIntervalType.Scraps: return ScrapedTemplate;
                    case TimeLineIntervalType.Produced: return ProducedTemplate;
                    case TimeLineIntervalType.Operator: return OperatorTemplate;
                    case TimeLineIntervalType.OrderWorkTime: return OrderRunTemplate;
                    case TimeLineIntervalType.ArticleWorkTime: return ArticleRunTemplate;
                    case TimeLineIntervalType.Shift: return ShiftTemplate;
                    // Types without a case fall through to the OEETemplate return below.
                    default: break;
                }
            }
            // If a template property was never set, this method returns null.
            return OEETemplate;
        }
    }
}
