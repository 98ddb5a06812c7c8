/*
 * Plain data holders for a production overview: a named, coloured measure point with its timeline
 * intervals, and a named, ordered time grouping with an hour count and interval type.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Model;
using System.Collections.Generic;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ProductionOverviewMeasurePoint : PropertyChangedBase
    {
        public string Name { get; set; }
        public Color Color { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add intervals without a null check.
        /// </summary>
        public List<TimeLineInterval> Intervals { get; set; } = new List<TimeLineInterval>();
    }

    public class TimeGrouping
    {
        public string Name { get; set; }
        public int Order { get; set; }
        public int Hours { get; set; }
        public IntervalType IntervalType { get; set; }
    }
}
