/*
 * Contract for a metric client that queues measures, runs and stops a work queue, and reads
 * measures back, either by raw query string or by measurement, field, time range and optional
 * filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public interface IIOMetricServiceClient
    {
        void AddMeasure(object metric, DateTime time, double value);
        Task<string> GetMeasuresByQueryAsync(string query);
        void StartWorkQueue();
        void StopWorkQueue();
        /// <summary>
        /// All parameters after end are optional and default to null or false, so a call with only
        /// measurement, field, start and end is valid.
        /// </summary>
        List<Collections.DataLogResult> QueryMeasurementAsync(string measurement, string field, DateTime start, DateTime end, Dictionary<string, string> tagFilters = null, string aggregatorFunction = null, TimeSpan? aggregateWindow = null, bool createEmpty = false, string extraFlux = null, string bucketName = null);
    }
}
