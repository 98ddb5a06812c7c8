/*
 * Holds one dimension row, pairing a DimensionID with its Name.
 */
using System.Data.SqlClient;
using System.Data.Entity;


namespace Component.SQLServerTimeSeriesService
{
    public class tblTimeSeriesDimension
    {
        public long DimensionID { get; set; }
        public string Name { get; set; }

        public tblTimeSeriesDimension()
        {
        }
    }
}
