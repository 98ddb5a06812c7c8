/*
 * Holds one time-series sample: a timestamp and value, the owning DataFrameID, and a Disabled
 * flag.
 */
using System;
using System.Data.Entity;
using System.Data.SqlClient;

namespace Component.SQLServerTimeSeriesService
{
    public class tblTimeSeriesDataValue
    {
        public long id { get; set; }
        public DateTime Timestamp { get; set; }
        public double Value { get; set; }
        public long DataFrameID { get; set; }
        public bool Disabled { get; set; }

        public tblTimeSeriesDataValue()
        {
        }
    }
}
