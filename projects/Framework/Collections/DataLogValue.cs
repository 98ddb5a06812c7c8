using System;
using System.Runtime.Serialization;

namespace ALNEVIO.RSProduction.Framework.Collections
{
    /// <summary>
    /// Datapoint contains a timestamp, and a value
    /// </summary>
    public sealed class DataLogValue
    {
        public DataLogValue(DateTime time, double value)
        {
            Time = time;
            Value = value;
        }

        [DataMember]
        public DateTime Time { get; }
        [DataMember]
        public double Value { get; }
    }
}
