/*
 * Holds a parsed query response: an optional measurement name and a list of timestamped points.
 * Field values are boxed doubles or strings, and tags are strings.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public class QueryResult
    {
        public string Measurement { get; set; }

        public List<QueryResultDataPoint> DataPoints { get; set; } = new List<QueryResultDataPoint>();
    }

    public class QueryResultDataPoint
    {
        public DateTime Time { get; set; }

        //can be either double or a string
        public Dictionary<string, object> Fields { get; set; } = new Dictionary<string, object>();

        public Dictionary<string, string> Tags { get; set; } = new Dictionary<string, string>();
    }
}
