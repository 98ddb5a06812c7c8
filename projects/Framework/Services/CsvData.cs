/*
 * Holds CSV content parsed into a measurement name and a list of timestamped points, each with
 * numeric fields and string tags keyed by column name.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public class CsvDataPoint
    {
        public DateTime Time { get; set; }

        public Dictionary<string, double> Fields { get; set; } = new Dictionary<string, double>();

        public Dictionary<string, string> Tags { get; set; } = new Dictionary<string, string>();
    }

    public class CsvData
    {
        public string Measurement { get; set; }

        public List<CsvDataPoint> DataPoints { get; set; } = new List<CsvDataPoint>();
    }
}
