/*
 * Declares timestamped contracts for compressed production and interval items, plus a time-series
 * service. That service stores and queries double values by date range under a variable list of
 * string dimensions. IRSLogService extends it with data-log lookup and creation, updates to the
 * latest value, and hashing of dimension sets.
 */
using Library.DataProxy.Model;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared.Syncronization;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ALNEVIO.RSProduction.Framework.Data;
using DataRepositoryShared;

namespace Library.DataProxy.Model
{
    public interface ICompressedProductionItem
    {
        DateTime? TimeStamp { get; set; }
        DateTime? LastTimeStamp { get; set; }
    }

    public interface ICompressedIntervalItem
    {
        DateTime IntervalStart { get; set; }
        /// <summary>
        /// Only the end may be null, while the start is always set.
        /// </summary>
        DateTime? IntervalEnd { get; set; }
    }

    public interface IRSLogService : ITimeSeriesService
    {
        /// <summary>
        /// This repeats the base interface's AddValue signature under different parameter names, so
        /// one implementation satisfies both.
        /// </summary>
        void AddValue(DateTime date, double value, params string[] dimensions);
        void UpdateLatest(Action<DataLogValue> updateAction, params string[] dimensions);

        IEnumerable<DataLog> GetDataLogs();
        DataLog GetOrCreateDataLog(params string[] dimensions);
        DataLog TryGetDataLog(params string[] dimensions);
        /// <summary>
        /// It returns a long, the same type GetDataLogValues takes as its key.
        /// </summary>
        long CalculateHash(params string[] dimensions);
    }

    public interface ITimeSeriesService
    {
        void AddValue(DateTime timestamp, double value, params string[] dimensions);

        IEnumerable<DataLogValue> GetValues(
            DateTime start, 
            DateTime end, 
            params string[] dimensions);

        IEnumerable<DataLogResult> GetEmptyDataLogResults(params string[] dimensions);
        IEnumerable<DataLogResult> GetDataLogResults(DateTime start, DateTime end, params string[] dimensions);
        IEnumerable<DataLogResult> GetEmptyDataLogResults(DateTime start, DateTime end, params string[] dimensions);

        DataLogResult GetDataLogValues(DateTime start, DateTime end, long hash);
    }

}
