/*
 * Plain data holder for one interval on a timeline, carrying its start, date, duration, grouping,
 * caption, tooltip, colour and an optional series of bar values with bounds, with no logic of its
 * own.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Telerik.Windows.Controls.ScheduleView;
using System.Xml.Serialization;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public class TimeLineInterval
    {
        public Action<object> OpenAction { get; set; }
        public object AssociatedIntervals { get; set; }
        public List<BarPoint> BarData { get; set; }
        public double BarMax { get; set; }
        public double BarMin { get; set; }
        public string Caption { get; set; }
        public TimeLineIntervalType Type { get; set; }
        public Color Color { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan Duration { get; set; }
        public string Group { get; set; }
        public string GroupKey { get; set; }
        public string ToolTip { get; set; }
        /// <summary>
        /// Defaults to 20 unless a caller sets another height.
        /// </summary>
        public double Height { get; set; } = 20;
        public object EditItem { get; set; }
        public object VisualItem { get; set; }
        public RSOEEDataItem OEEData { get; set; }
        /// <summary>
        /// One entry of BarData, holding its colour, its value and a data health warning flag.
        /// </summary>
        public class BarPoint
        {
            public Color Color { get; set; }
            public double Value { get; set; }
            public bool DataHealthWarning { get; set; }
        }
    }
}
