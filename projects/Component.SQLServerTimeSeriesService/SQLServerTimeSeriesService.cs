/*
 * Keeps an in-memory time-series log in an RSLogService and mirrors it to a SQL Server database
 * through Entity Framework. The constructor builds an entity connection string and starts a
 * background loop. That loop first loads every stored frame and value into memory, retrying every
 * five minutes on failure, then repeatedly drains queued values in batches and writes them.
 * AddValue updates the in-memory log at once and enqueues the value under a lock shared with the
 * loop, and every read method is answered from memory only. Timestamps are local time in memory
 * and UTC in the database.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Framework.Collections;
using Library.DataProxy.Model;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace Component.SQLServerTimeSeriesService
{
    public class SQLServerTimeSeriesService : ITimeSeriesService
    {
        private RSLogService _logService;
        private string _connectionString;
        private ILog _log;
        /// <summary>
        /// Set only by WorkThread after LoadData succeeds; until then nothing is written and queued
        /// values accumulate.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Pending database writes, filled by AddValue and drained by WorkThread.
        /// </summary>
        Queue<QueuedValue> _queuedValues = new Queue<QueuedValue>();
        /// <summary>
        /// Upper bound on values taken per SaveValues call; the constructor replaces this default.
        /// </summary>
        private int _batchSize = 2048;
        /// <summary>
        /// Milliseconds the loop sleeps after each pass; the constructor replaces this default.
        /// </summary>
        private int _sleepTime = 1000;

        /// <summary>
        /// Lock object shared by AddValue and the dequeue step in WorkThread.
        /// </summary>
        readonly string _addvalueLock = "";

        public SQLServerTimeSeriesService(String serverName, String databaseName, String databaseUserName, String databasePassword, int segmentSize, int batchSize, int timeBetweenDatabaseInserts, ILog log, bool encrypt, bool trustServerCertificate)
        {
            _log = log;
            _batchSize = batchSize;
            _sleepTime = timeBetweenDatabaseInserts;

            _logService = new RSLogService(segmentSize);
            _connectionString = BuildConnectionString(serverName, databaseName, databaseUserName, databasePassword, encrypt, trustServerCertificate);

            // The loop never exits, and the constructor returns before LoadData has run, so early
            // reads can see an empty log.
            Task.Factory.StartNew(WorkThread);
        }

        private void EnsureDatabase()
        {
        }

        /// <summary>
        /// Each call opens a new context; callers dispose it with using.
        /// </summary>
        private TimeSeriesDataContext GetContext()
        {
            return new TimeSeriesDataContext(_connectionString);
        }

        private void LoadData()
        {
            using (var db = GetContext())
            {
                db.Configuration.LazyLoadingEnabled = false;
                db.Configuration.ValidateOnSaveEnabled = false;

                // Frame rows hold one row per frame and dimension pair, so this pairs each frame
                // id with one dimension name.
                var joinedFrames = 
                    from df in db.tblTimeSeriesDataFrame
                    join dim in db.tblTimeSeriesDimension.OrderBy(x => x.DimensionID) on df.DimensionID equals dim.DimensionID
                    select new { DataFrameID = df.DataFrameID, Dimension = dim.Name };

                // Have to combine the data to get the correct ordering because LINQ Group by groups AND orders.
                // Group by will change the order of the data, which we need to be correct.
                var groupedFrames = (from all in joinedFrames group all.Dimension by all.DataFrameID into g select new { DataFrameID = g.Key, Dimensions = g}).ToList();

                // Values are grouped per frame id and pulled into memory.
                var groupedValues = (
                    from values in db.tblTimeSeriesDataValue group new {Time = values.Timestamp, Value = values.Value } by values.DataFrameID into g
                    select new { DataFrameID = g.Key, Values = g }).ToList();

                // This join runs in memory, and each frame's values are sorted by time so they are
                // added in chronological order.
                var fullLog = (
                    from dv in groupedValues
                    join df in groupedFrames on dv.DataFrameID equals df.DataFrameID
                    select new {DataFrameID = df.DataFrameID, Dimensions = df.Dimensions, Values = dv.Values.OrderBy(x => x.Time)}
                    ).ToList();

                var segmentSize = _logService.DefaultSegmentSize;

                foreach (var log in fullLog)
                {
                    // The frame's dimension names, in grouping order, select or create the
                    // in-memory data log.
                    var dataLog = _logService.GetOrCreateDataLog(log.Dimensions.ToArray());
                    foreach (var item in log.Values)
                    {
                        // SaveValue stores UTC, so the value is marked as UTC before converting to
                        // the local time the in-memory log uses.
                        dataLog.AddValue(DateTime.SpecifyKind(item.Time, DateTimeKind.Utc).ToLocalTime(), (double)item.Value);
                    }
                }
            }
        }

        void WorkThread()
        {
            while (true)
            {
                if (!initialized)
                {
                    try
                    {
                        EnsureDatabase();
                        LoadData();
                        initialized = true;

                        // Skips the sleep so the first batch is written right after loading.
                        continue;
                    }
                    catch (Exception e)
                    {
                        _log.UnhandledException(e, "SQLTimeSeries Initialize database");
                        // Waits 300000 ms, five minutes, before retrying the load.
                        Thread.Sleep(300000);
                        continue;
                    }
                }

                try
                {
                    if (_queuedValues.Count > 0)
                    {
                        QueuedValue[] items;

                        lock (_addvalueLock)
                        {
                            // If the queue fits in one batch it is taken whole; otherwise exactly
                            // _batchSize items are dequeued and the rest wait. With 5000 queued
                            // and a batch of 2048, passes take 2048, 2048, then 904.
                            if (_queuedValues.Count <= _batchSize)
                            {
                                items = _queuedValues.ToArray();
                                _queuedValues.Clear();
                            }
                            else
                            {
                                items = new QueuedValue[_batchSize];
                                for (var i = 0; i < _batchSize; i++)
                                {
                                    items[i] = _queuedValues.Dequeue();
                                }
                            }
                        }

                        // Runs outside the lock, so AddValue is not held up by database work.
                        SaveValues(items);
                    }

                    Thread.Sleep(_sleepTime);
                }
                catch (Exception e)
                {
                    // Logged and the loop goes on; this path skips the sleep.
                    _log.UnhandledException(e, "SQLTimeSeries WorkerThread");
                }
            }
        }

        /// <summary>
        /// Every value shares one context. Dimension and frame rows are committed as they are
        /// created, while value rows are committed together at the end. On failure the error is
        /// logged, and the taken items are not put back in the queue.
        /// </summary>
        void SaveValues(QueuedValue[] values)
        {
            try
            {
                using (var connection = GetContext())
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        SaveValue(connection, values[i]);
                    }

                    connection.SaveChanges();
                }
            }
            catch (Exception e)
            {
                _log.UnhandledException(e, "SaveValues");
            }
        }

        private void SaveValue(TimeSeriesDataContext db, QueuedValue item)
        {
            // The frame id is a hash of the dimension names, and a frame is stored as one row per
            // dimension under that id.
            var hash = _logService.CalculateHash(item.Dimensions);
            var existingFrame = db.tblTimeSeriesDataFrame.FirstOrDefault(x => x.DataFrameID == hash);
            if (existingFrame == null)
            {
                var dims = (from df in db.tblTimeSeriesDataFrame
                            where df.DataFrameID == hash
                            join dim in db.tblTimeSeriesDimension on df.DimensionID equals dim.DimensionID
                            select dim.Name).ToArray();

                // Dimension names of this item that are not yet linked to the frame.
                var newDims = item.Dimensions.Except(dims).ToArray();

                foreach (var dim in newDims)
                {
                    // Ensure we don't have a duplicate dimension name
                    var existingDim = db.tblTimeSeriesDimension.FirstOrDefault(x => x.Name == dim);
                    if (existingDim == null)
                    {
                        existingDim = new tblTimeSeriesDimension { Name = dim };
                        db.tblTimeSeriesDimension.Add(existingDim);
                        // Saved right away so the name lookup in the next loop finds the new row
                        // and its DimensionID.
                        db.SaveChanges();
                    }
                }
                
                foreach (var dim in item.Dimensions)
                {
                    var existingDim = db.tblTimeSeriesDimension.FirstOrDefault(x => x.Name == dim);
                    // Assumes every name now has a dimension row from the loop above.
                    var dimFrame = new tblTimeSeriesDataFrame { DataFrameID = hash, DimensionID = existingDim.DimensionID };
                    
                    db.tblTimeSeriesDataFrame.Add(dimFrame);
                    db.SaveChanges();
                }
            }

            // Only added to the context; SaveValues commits it.
            var val = new tblTimeSeriesDataValue
            {
                DataFrameID = hash,
                Disabled = false,
                Timestamp = item.Value.Time.ToUniversalTime(),
                Value = item.Value.Value
            };

            db.tblTimeSeriesDataValue.Add(val);
        }

        public void AddValue(DateTime timestamp, double value, params string[] dimensions)
        {
            // Converted to local time so the queued copy and the in-memory copy agree; SaveValue
            // converts back to UTC.
            timestamp = timestamp.ToLocalTime();
            lock (_addvalueLock)
            {
                _queuedValues.Enqueue(new QueuedValue { Value = new DataLogValue(timestamp, value), Dimensions = dimensions });
                // Added in memory at once, so reads see the value before it reaches the database.
                _logService.AddValue(timestamp, value, dimensions);
            }
        }

        public IEnumerable<DataLogValue> GetValues(DateTime start, DateTime end, params string[] dimensions)
        {
            // Bounds are converted to local time to match the in-memory timestamps.
            start = start.ToLocalTime();
            end = end.ToLocalTime();
            return _logService.GetValues(start, end, dimensions);
        }

        public IEnumerable<DataLogResult> GetEmptyDataLogResults(params string[] dimensions)
        {
            return _logService.GetEmptyDataLogResults(dimensions);
        }

        public IEnumerable<DataLogResult> GetDataLogResults(DateTime start, DateTime end, params string[] dimensions)
        {
            start = start.ToLocalTime();
            end = end.ToLocalTime();
            return _logService.GetDataLogResults(start, end, dimensions);
        }

        public IEnumerable<DataLogResult> GetEmptyDataLogResults(DateTime start, DateTime end, params string[] dimensions)
        {
            start = start.ToLocalTime();
            end = end.ToLocalTime();
            return _logService.GetEmptyDataLogResults(start, end, dimensions);
        }

        public DataLogResult GetDataLogValues(DateTime start, DateTime end, long hash)
        {
            start = start.ToLocalTime();
            end = end.ToLocalTime();
            // Selects the data log by frame hash instead of dimension names.
            return _logService.GetDataLogValues(start, end, hash);
        }

        /// <summary>
        /// Builds the SQL connection string from the credentials, appends the encryption flags as
        /// text, and wraps it in an entity connection string naming the dbTimeSeries model
        /// resources.
        /// </summary>
        string BuildConnectionString(string serverName, String databaseName, String databaseUserName, String databasePassword, bool encrypt, bool trustServerCertificate)
        {
            var provider = "System.Data.SqlClient";
            var di = new SqlConnectionStringBuilder()
            {
                DataSource = serverName,
                InitialCatalog = databaseName,
                UserID = databaseUserName,
                Password = databasePassword
            };

            var providerConnectionString = di.ToString();
            if (encrypt)
            {
                providerConnectionString += ";Encrypt=True";
            }

            if (trustServerCertificate)
            {
                providerConnectionString += ";TrustServerCertificate=True";
            }

            var esb = new System.Data.EntityClient.EntityConnectionStringBuilder
            {
                Provider = provider,
                ProviderConnectionString = providerConnectionString,
                Metadata = @"res://*/dbTimeSeries.csdl|
                        res://*/dbTimeSeries.ssdl|
                        res://*/dbTimeSeries.msl"
            };

            return esb.ToString();
        }

        /// <summary>
        /// One pending write: a value with its local timestamp, plus its dimension names.
        /// </summary>
        public class QueuedValue
        {
            public DataLogValue Value { get; set; }
            public String[] Dimensions { get; set; }
        }
    }
}
