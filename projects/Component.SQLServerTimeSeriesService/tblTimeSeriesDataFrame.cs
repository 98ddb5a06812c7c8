/*
 * Holds one data frame row, linking a DataFrameID to its DimensionID.
 */
using System.Data.SqlClient;


namespace Component.SQLServerTimeSeriesService
{
    public class tblTimeSeriesDataFrame
    {
        public long DataFrameID { get; set; }
        public long DimensionID { get; set; }

        public tblTimeSeriesDataFrame()
        {
        }
    }
}
