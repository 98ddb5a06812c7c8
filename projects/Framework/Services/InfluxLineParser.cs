/*
 * Splits one line-protocol record into an InfluxLine, first on spaces, then on commas, then on
 * equals signs. The parts are read as measurement and tags, then fields, then an optional
 * timestamp.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Services
{
    internal class InfluxLineParser
    {
        public static InfluxLine Parse(string line)
        {
            var influxLine = new InfluxLine();

            // For example, "cpu,host=a Data=1 100" gives measurement cpu, tag host=a, field
            // Data="1" and timestamp 100. A line with no space throws. A tag or field without '='
            // throws IndexOutOfRangeException, and a repeated key keeps its last value.
            var parts = line.Split(' ');

            if (parts.Length < 2)
            {
                throw new Exception("Invalid line format");
            }

            var measurementAndTags = parts[0].Split(',');
            influxLine.Measurement = measurementAndTags[0];
            influxLine.Tags = new Dictionary<string, string>();

            for (int i = 1; i < measurementAndTags.Length; i++)
            {
                var tagParts = measurementAndTags[i].Split('=');
                influxLine.Tags[tagParts[0]] = tagParts[1];
            }

            var fields = parts[1].Split(',');
            influxLine.Fields = new Dictionary<string, string>();

            for (int i = 0; i < fields.Length; i++)
            {
                var fieldParts = fields[i].Split('=');
                influxLine.Fields[fieldParts[0]] = fieldParts[1];
            }

            // The timestamp is parsed only when there are exactly three parts. Otherwise it stays
            // 0, and a non-numeric timestamp makes long.Parse throw.
            if (parts.Length == 3)
            {
                influxLine.Timestamp = long.Parse(parts[2]);
            }

            return influxLine;
        }
    }
}
