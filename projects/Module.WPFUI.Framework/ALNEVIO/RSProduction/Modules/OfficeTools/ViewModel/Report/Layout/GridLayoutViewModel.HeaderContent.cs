/*
 * Builds the printed report header as a WPF UserControl by filling placeholders in a XAML
 * template. It first looks for an interval time filter, with a collapsible variant as fallback,
 * and turns its selection into a readable range. It then gathers the distinct captions of all
 * selected dimension-filter entities. It logs the computed values and substitutes them, together
 * with localized labels and the print time, into `_printingHeaderXAML`.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout
{
    public partial class GridLayoutViewModel : ViewModelBase, ILayout, IPrintObjectContentProvider
    {
        public UserControl BuildHeaderContent()
        {
            // Stays "none" when no time filter exists, so the template still gets text while its
            // section is collapsed.
            string viewCollapsed = "none";
            string viewDimensionCollapsed = "none";
            string reportPrintTime = DateTime.Now.ToShortDateString() + " " +  DateTime.Now.ToShortTimeString();

            string enabledTimespan = "Collapsed";
            string enabledDimensionfilter = "Collapsed";
            // Only the first interval filter found is used; the collapsible type is consulted only
            // when no plain interval filter exists.
            dynamic filter = GetFilters(typeof(IntervalTimeDataSourceFilterViewModel)).FirstOrDefault();

            if (filter == null)
                filter = GetFilters(typeof(CollapsibleIntervalTimeFilterViewModel)).FirstOrDefault();


            if (filter != null)
            {
                enabledTimespan = "Visible";
                viewCollapsed = "";

                // Relative selections get their localized type name in front of the dates.
                if (!filter.TimeFilter.IsAbsoluteTime)
                {
                    viewCollapsed = filter.TimeFilter.CurrentTypeLocalized + " ";
                }

                // Is false only when both start and end fall exactly on hour 0 and minute 0;
                // seconds are not checked.
                bool hasTimeOfDay = !(filter.TimeFilter.SelectionStartDate.Minute == 0
                    && filter.TimeFilter.SelectionStartDate.Hour == 0
                    && filter.TimeFilter.SelectionEndDate.Minute == 0
                    && filter.TimeFilter.SelectionEndDate.Hour == 0);
                bool endsAtMidnight = filter.TimeFilter.SelectionEndDate.Minute == 0
                    && filter.TimeFilter.SelectionEndDate.Hour == 0;
                // A selection from one midnight to the next is exactly 1440 minutes, so it is not
                // counted and shows only the start date.
                bool spansMoreThanOneDay = (filter.TimeFilter.SelectionEndDate - filter.TimeFilter.SelectionStartDate).TotalMinutes > 1440;

                viewCollapsed += filter.TimeFilter.SelectionStartDate.ToShortDateString();

                if (hasTimeOfDay)
                {
                    viewCollapsed += " " + filter.TimeFilter.SelectionStartDate.ToShortTimeString();
                }

                if (spansMoreThanOneDay || hasTimeOfDay)
                {
                    viewCollapsed += " " + ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLocalString("GENERIC_TIMESPAN_TO", "till", null, "sv-SE", true);
                }

                if (spansMoreThanOneDay)
                {
                    DateTime enddate = filter.TimeFilter.SelectionEndDate;
                    if (endsAtMidnight)
                    {
                        // An end at midnight is exclusive. A range from midnight of day 1 to
                        // midnight of day 4 therefore prints day 1 till day 3.
                        enddate = filter.TimeFilter.SelectionEndDate.AddDays(-1);
                    }
                    viewCollapsed += " " + enddate.ToShortDateString();
                }

                // End time is shown even without an end date, e.g. "start date start time till end
                // time" within one day.
                if (hasTimeOfDay)
                {
                    viewCollapsed += " " + filter.TimeFilter.SelectionEndDate.ToShortTimeString();
                }
            }

            // Each list is de-duplicated per filter type before the two are combined.
            List<dynamic> filters = GetFilters(typeof(DimensionFilterViewModel)).Distinct().ToList();
            filters.AddRange(GetFilters(typeof(CollapsibleDimensionFilterViewModel)).Distinct());

            if (filters.Count() > 0)
            {
                bool hasSelectedData = false;
                List<string> selecedFilterEntitiesCaptions = new List<string>();
                foreach (dynamic originalFilterInstance in filters)
                {
                    // Only instances that cast to DimensionFilterViewModel contribute captions;
                    // others in the list are skipped.
                    DimensionFilterViewModel currentFilter = originalFilterInstance as DimensionFilterViewModel;

                    if (currentFilter != null && currentFilter.FilteredEntities.Count() > 0)
                    {
                        foreach (IRSProxyItem entity in currentFilter.FilteredEntities)
                        {
                            selecedFilterEntitiesCaptions.Add(entity.Caption);
                            hasSelectedData = true;
                        }
                    }
                }

                if (hasSelectedData)
                {
                    enabledDimensionfilter = "Visible";
                    int count = 0;
                    IEnumerable<string> distinctCaptions = selecedFilterEntitiesCaptions.Distinct();
                    // `count` starts one below the number of captions so every caption except the
                    // last gets a separator. With three captions it goes 2→1, 0, -1, giving "a, b,
                    // c".
                    count = distinctCaptions.Count() - 1;

                    viewDimensionCollapsed = "";
                    foreach(string caption in distinctCaptions)
                    {
                        viewDimensionCollapsed += caption;
                        count = count - 1;
                        if (count >= 0)
                        {
                            viewDimensionCollapsed += ", ";
                        }
                    }
                }
            }

            string headerTimespan = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString("GENERIC_REPORT_HEADER_INTERVAL:sv-SE|Datumurval|en-EN|Time range", true);
            string headerFilter = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString("GENERIC_REPORT_HEADER_FILTER:sv-SE|Dimensionsurval|en-EN|Dimension filters", true);
            string headerPrintTime = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString("GENERIC_REPORT_HEADER_PRINTDATE:sv-SE|Utskriftstillfälle|en-EN|Print date", true);

            // Diagnostik för saknad rapportheader.
            string headerDiag =
                GetHeaderRenderDiagnostics() +
                " TimespanVisibility=" + enabledTimespan +
                " TimespanText="       + viewCollapsed +
                " FilterVisibility="   + enabledDimensionfilter +
                " FilterText="         + viewDimensionCollapsed;

            // A missing cell source is logged as a warning, though the header is still built.
            if (!HasAnyCellSource())
            {
                _log?.Warning(
                    "BuildHeaderContent missing timespan/data. " + headerDiag,
                    "ReportRenderService");
            }
            else
            {
                _log?.Information(
                    "BuildHeaderContent " + headerDiag,
                    "ReportRenderService");
            }

            // Placeholders with a shared prefix are replaced longest first: $TIMESPANVISIBILITY
            // before $TIMESPAN and $FILTERVISIBILITY before $FILTER. Otherwise the shorter token
            // would consume the start of the longer one. Tab name, range and filter text are
            // XML-escaped before they go into the markup.
            return XamlService.CreateUserControl(_printingHeaderXAML.Value.ToString()
                .Replace("$PRINTNAME", System.Security.SecurityElement.Escape((string)TabName))
                .Replace("$TIMESPANVISIBILITY", enabledTimespan)
                .Replace("$TIMESPAN", System.Security.SecurityElement.Escape(viewCollapsed))
                .Replace("$FILTERVISIBILITY", enabledDimensionfilter)
                .Replace("$FILTER", System.Security.SecurityElement.Escape(viewDimensionCollapsed))
                .Replace("$HEADERTIMESPAN", headerTimespan)
                .Replace("$HEADERFILTER", headerFilter)
                .Replace("$HEADERPRINTTIME", headerPrintTime)
                .Replace("$PRINTTIME", reportPrintTime),
                true, "");
        }
    }
}
