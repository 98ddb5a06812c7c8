
/*
 * Binds the time-series service base class to one fixed set of constructor arguments, so instances
 * take no configuration of their own.
 */
namespace ALNEVIO.RSProduction.Framework.Services
{
    public class InstallationMonitorService : InfluxDBTimeSeriesService
    {
        public InstallationMonitorService() : base("https://westeurope-1.azure.cloud2.influxdata.com", "<INFLUXDB_TOKEN>", "InstallationMonitoring", "monitoring@company.example")
        {

        }
    }
}
