/*
 * Holds one parsed line-protocol record: the measurement name, tag and field maps kept as raw
 * strings, and the timestamp as a long.
 */
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Services
{
    internal class InfluxLine
    {
        public string Measurement { get; set; }
        public Dictionary<string, string> Tags { get; set; }
        public Dictionary<string, string> Fields { get; set; }
        public long Timestamp { get; set; }
    }
}
