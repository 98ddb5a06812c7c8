/*
 * Keeps in memory time series of values, each held in a DataLog keyed by a hash of its set of
 * dimension strings. A second index maps each dimension to the hashes of the logs that contain it.
 * Queries given several dimensions return every log that contains any one of them. Writes through
 * AddValue also add the environment's client ID as a dimension, which tags each log written in
 * this session. The segment size for new logs comes from a settings item in the environment model,
 * or from a fallback count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace Library.DataProxy.Model
{
    public class RSLogService : IRSLogService, ITimeSeriesService
    {
        /// <summary>
        /// Holds the settings item once it has been found. It is dynamic, so DefaultSegmentSize is
        /// resolved at run time.
        /// </summary>
        private dynamic _settings;
        private readonly IEnvironment _environment;
        /// <summary>
        /// Single-element array holding the client ID, joined to the dimensions by AddValue. It
        /// stays null when built with only a segment size.
        /// </summary>
        private string[] _currentSessionID;

        /// <summary>
        /// Chains to the other constructor so the fallback segment size is 10000 before the
        /// environment is stored.
        /// </summary>
        public RSLogService(IEnvironment environment) : this (10000)
        {
            _environment = environment;
            _currentSessionID = new[] { _environment.ClientID.ToString() };
        }

        private Dictionary<long, DataLog> _dimensionDatalogs = new Dictionary<long, DataLog>();
        /// <summary>
        /// Reverse index from each dimension to the hashes of the logs that contain it.
        /// GetOrCreateDataLog keeps it in step with _dimensionDatalogs.
        /// </summary>
        private Dictionary<string, HashSet<long>> _dimensionsHashes = new Dictionary<string, HashSet<long>>();
        private int _fallbackDefaultSegmentSize = 10000;

        /// <summary>
        /// With this constructor there is no environment, so DefaultSegmentSize always gives the
        /// fallback and AddValue adds no session dimension.
        /// </summary>
        public RSLogService(int fallbackDefaultSegmentSize)
        {
            _fallbackDefaultSegmentSize = fallbackDefaultSegmentSize;
        }

        public int DefaultSegmentSize
        {
            get
            {
                if (_settings == null)
                {
                    if (_environment == null)
                        return _fallbackDefaultSegmentSize;
                    // The item is cached only when it is found. If it is missing, the fallback is
                    // returned and the lookup runs again on the next read.
                    IRSProxyItem setting =_environment.Model.GetItem(new Guid("0733e345-1850-41d5-aead-4abc159fa1d1"));
                    if (setting != null)
                        _settings = setting;
                    else
                        return _fallbackDefaultSegmentSize;
                }
                return _settings.DefaultSegmentSize;
            }
        }

        public DataLog TryGetDataLog(params string[] dimensions)
        {
            // Exact lookup: only a log with the same set of dimensions, in any order and any
            // letter case, is returned.
            long hash = CalculateHash(dimensions);
            return _dimensionDatalogs.ContainsKey(hash) ? _dimensionDatalogs[hash] : null;
        }

        public DataLog GetOrCreateDataLog(params string[] dimensions)
        {
            long hash = CalculateHash(dimensions);
            foreach (var dimension in dimensions)
            {
                // Registers the hash under each dimension so that later queries on any one
                // dimension find this log.
                if (!_dimensionsHashes.ContainsKey(dimension))
                {
                    _dimensionsHashes.Add(dimension, new HashSet<long>());
                }
                if (!_dimensionsHashes[dimension].Contains(hash))
                    _dimensionsHashes[dimension].Add(hash);
            }
            if (!_dimensionDatalogs.ContainsKey(hash))
            {
                // The segment size is read when the log is created, so a later settings change
                // does not affect existing logs.
                _dimensionDatalogs.Add(hash, new DataLog(dimensions, DefaultSegmentSize));
            }
            return _dimensionDatalogs[hash];
        }

        public void AddValue(DataLogValue value, params string[] dimensions)
        {
            if (_currentSessionID != null)
            {
                // Union also removes duplicate dimensions, so the key is computed from a distinct
                // set that includes the client ID.
                dimensions = dimensions.Union(_currentSessionID).ToArray();
            }
            GetOrCreateDataLog(dimensions).AddValue(value);
        }

        public void UpdateSegment(Guid id, string data, params string[] dimensions)
        {
            // Empty data is ignored and does not create a log. These dimensions do not get the
            // session ID added.
            if(!string.IsNullOrEmpty(data))
                GetOrCreateDataLog(dimensions).UpdateSegment(id,data);
        }

        public void AddValue(DateTime date, double value, params string[] dimensions)
        {
            AddValue(new DataLogValue(date, value), dimensions);
        }

        public IEnumerable<DataLogValue> GetValues(DateTime start, DateTime end, params string[] dimensions)
        {
            List<DataLogValue> helper = new List<DataLogValue>();
            // Collects from every log sharing any dimension, one log after another, with no
            // sorting or merging across logs.
            foreach (DataLog dataLog in GetDataLogs(dimensions))
            {
                helper.AddRange(dataLog.GetValues(start, end));
            }
            return helper;
        }

        public void UpdateLatest(Action<DataLogValue> updateAction, params string[] dimensions)
        {
            // Exact-set lookup, doing nothing when no log has exactly these dimensions.
            DataLog dataLog = GetDataLog(dimensions);
            if (dataLog != null)
                dataLog.UpdateLatest(updateAction);
        }

        private DataLog GetDataLog(params string[] dimensions)
        {
            long hash = CalculateHash(dimensions);
            return GetDataLog(hash);
        }

        private DataLog GetDataLog(long hash)
        {
            return _dimensionDatalogs.ContainsKey(hash) ? _dimensionDatalogs[hash] : null;
        }

        public IEnumerable<DataLog> GetDataLogs()
        {
            return _dimensionDatalogs.Values;
        }

        public IEnumerable<DataLogSegment> GetSegments(params string[] dimensions)
        {
            return GetDataLogs(dimensions).SelectMany(x => x.GetSegments());
        }

        public IEnumerable<DataLogSegment> GetSegments()
        {
            return GetDataLogs().SelectMany(x => x.GetSegments());
        }

        public IEnumerable<DataLogResult> GetEmptyDataLogResults(params string[] dimensions)
        {
            List<DataLogResult> results = new List<DataLogResult>();
            foreach (DataLog dataLog in GetDataLogs(dimensions))
            {
                // Only the dimensions and hash are filled in, so a caller can fetch values later
                // through GetDataLogValues.
                DataLogResult result = new DataLogResult(dataLog.Dimensions,CalculateHash(dataLog.Dimensions));
                results.Add(result);
            }
            return results;
        }

        public IEnumerable<DataLogResult> GetDataLogResults(DateTime start, DateTime end, params string[] dimensions)
        {
            List<DataLogResult> results = new List<DataLogResult>();
            foreach (DataLog dataLog in GetDataLogs(dimensions))
            {
                DataLogResult result = new DataLogResult(dataLog.Dimensions, CalculateHash(dataLog.Dimensions), dataLog.GetValues(start, end));
                // Logs with no values in the range are left out of the result.
                if(result.Values.Count() > 0)
                    results.Add(result);
            }
            return results;
        }

        public IEnumerable<DataLogResult> GetEmptyDataLogResults(DateTime start, DateTime end, params string[] dimensions)
        {
            List<DataLogResult> results = new List<DataLogResult>();
            foreach (DataLog dataLog in GetDataLogs(dimensions))
            {
                // Returns only the headers of logs that have values in the range. Values are
                // loaded separately by hash.
                if(dataLog.HasValues(start,end))
                {
                    DataLogResult result = new DataLogResult(dataLog.Dimensions, CalculateHash(dataLog.Dimensions));
                    results.Add(result);
                }
            }
            return results;
        }

        public DataLogResult GetDataLogValues(DateTime start, DateTime end, long hash)
        {
            DataLog dataLog = GetDataLog(hash);
            return new DataLogResult(dataLog.Dimensions, hash,dataLog.GetValues(start,end));
        }

        /// <summary>
        /// Builds the union of the logs indexed under each given dimension. An unknown dimension
        /// adds nothing, and an empty array gives an empty result.
        /// </summary>
        private IEnumerable<long> GetDataLogsFromDimensions(params string[] dimensions)
        {
            HashSet<long> relatedDatalogs = new HashSet<long>();
            foreach (string dimension in dimensions)
            {
                if (_dimensionsHashes.ContainsKey(dimension))
                {
                    foreach (long l in _dimensionsHashes[dimension])
                    {
                        if (!relatedDatalogs.Contains(l))
                        {
                            relatedDatalogs.Add(l);
                        }
                    }
                }
            }
            return relatedDatalogs;
        }

        private IEnumerable<DataLog> GetDataLogs(params string[] dimensions)
        {
            List<DataLog> list = new List<DataLog>();
            foreach (long dataogHash in GetDataLogsFromDimensions(dimensions))
            {
                list.Add(_dimensionDatalogs[dataogHash]);
            }
            return list;
        }
        

        /// <summary>
        /// Sorting and lowercasing make the hash independent of order and letter case. baseDecimals
        /// is not reset between dimensions, so each dimension adds the running total. Each
        /// character adds its code times its 1-based position, and each later dimension is weighted
        /// 100 times more. Example: ["b","A"] sorts to "A","b". "a" gives 97, so the hash is 97.
        /// "b" raises baseDecimals to 195, so the hash is 97 + 195·100 = 19597.
        /// </summary>
        public long CalculateHash(params string[] dimensions)
        {
            //Make unique
            long hash = 0;
            long baseDecimals = 0;
            int multiplier = 1;
            foreach (string dimension in dimensions.OrderBy(x => x).ToList())
            {
                long wordValue = 0;
                foreach (char c in dimension.ToLowerInvariant())
                {
                    baseDecimals += (byte)(c) * (wordValue + 1);
                    wordValue++;
                }
                hash += (baseDecimals * multiplier);
                multiplier *= 100;
            }
            return hash;
        }
    }
}
