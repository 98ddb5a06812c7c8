/*
 * Entity Framework context over the frame, dimension and value tables, using the dbTimeSeries
 * model named in the connection string.
 */
using System.Data.Entity;

namespace Component.SQLServerTimeSeriesService
{
    public class TimeSeriesDataContext : DbContext
    {
        public TimeSeriesDataContext() : base("name=TimeSeriesDataContext")
        {

        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throws whenever Entity Framework tries to build the model from code.
            throw new System.Data.Entity.Infrastructure.UnintentionalCodeFirstException();
        }

        public DbSet<tblTimeSeriesDataFrame> tblTimeSeriesDataFrame { get; set; }
        public DbSet<tblTimeSeriesDimension> tblTimeSeriesDimension { get; set; }
        public DbSet<tblTimeSeriesDataValue> tblTimeSeriesDataValue { get; set; }

        public TimeSeriesDataContext(string connectionString) : base(connectionString)
        {
        }
    }
}
