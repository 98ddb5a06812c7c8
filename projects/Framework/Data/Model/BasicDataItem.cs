/*
 * Plain property bag for one data point: its source objects and their count, a time with interval
 * bounds and a span, a colour, a name and a numeric value, with no logic.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class BasicDataItem
    {
        public List<Object> SourceObjects { get; set; }
        public Object SourceObject { get; set; }
        public int SourceCount { get; set; }
        public DateTime Time { get; set; }
        public DateTime IntervalStart { get; set; }
        public DateTime IntervalEnd { get; set; }
        public TimeSpan TimeSpan { get; set; }
        public System.Windows.Media.Color Color { get; set; }
        public string Name { get; set; }
        public double DoubleVal { get; set; }
    }
}
