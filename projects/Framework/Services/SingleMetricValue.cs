/*
 * Holds one timestamped numeric reading with its measurement name and string tags, as a sealed
 * serializable value whose fields stay settable through properties.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Services
{


    /// <summary>
    /// Marked serializable so runtime serialization can persist the private backing fields below.
    /// </summary>
    [System.SerializableAttribute()]
    public sealed class SingleMetricValue
    {
        private System.DateTime timeField;

        private double valueField;

        private string measurementField;

        private Dictionary<string, string> tagsField;

        /// <summary>
        /// Stores each argument without checks or copying: a null measurement or tags is accepted,
        /// and the caller's tags dictionary is shared, so later edits to it show here.
        /// </summary>
        public SingleMetricValue(DateTime time, double value, string measurement, Dictionary<string, string> tags)
        {
            this.timeField = time;
            this.valueField = value;
            this.measurementField = measurement;
            this.tagsField = tags;
        }

        public DateTime Time {
            get { return timeField; }
            set { timeField = value; }
        }

        public double Value {
            get { return valueField; }
            set { valueField = value; }
        }
        public Dictionary<string, string> Tags {
            get { return tagsField; }
            set { tagsField = value; }
        }
        public string Measurement {
            get { return measurementField; }
            set { measurementField = value; }
        }
    }
}
