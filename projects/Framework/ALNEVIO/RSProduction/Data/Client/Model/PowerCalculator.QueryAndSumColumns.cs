/*
 * Fetches measures for a query from ioMetricClient and turns the JSON reply into DataLogResult
 * objects, each holding a tag dictionary and a list of time and value pairs. It also collapses a
 * frame into one time series by summing each row across its columns, with CreateTimeSerie building
 * the result.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Deedle;
using ALNEVIO.RSProduction.Data.Client.Model.Settings.Constant;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.Services;
using Newtonsoft.Json;
#endregion Using Directives

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
        #region Private Methods

        private List<DataLogResult> LoadAndDeserializeData(string query)
        {
            Task<string> task = ioMetricClient.GetMeasuresByQueryAsync(query);
            // Blocks the calling thread until the query completes, so task.Result below holds the
            // raw JSON text.
            task.Wait();

            dynamic dynObj = JsonConvert.DeserializeObject(task.Result);

            // A null deserialization result returns an empty list instead of failing in the loop
            // below.
            if (dynObj == null)
            {
                return new List<DataLogResult>();
            }

            List<DataLogResult> dataLogs = new List<DataLogResult>();

            foreach (var res in dynObj)
            {
                Dictionary<string, string> tags = new Dictionary<string, string>();

                foreach (var tag in res.tags)
                {
                    // Dictionary.Add throws if one result carries the same tag name twice.
                    tags.Add(tag.Name.ToString(), tag.Value.ToString());
                }

                List<DataLogValue> values = new List<DataLogValue>();

                foreach (var value in res.values)
                {

                    // Timestamps are converted to local time, so the series keys follow the
                    // machine's time zone.
                    values.Add(new DataLogValue(value.time.Value.ToLocalTime(), value.value.Value));
                }

                dataLogs.Add(new DataLogResult(tags, values));
            }

            return dataLogs;
        }

        private Series<DateTime, Double> SumColumns(Frame<DateTime, int> frame)
        {
            var keys = frame.RowKeys;

            List<DataLogValue> vals = new List<DataLogValue>();

            foreach (var key in keys)
            {
                var serie = frame.GetRow<Double>(key);

                // One point per row key: a row whose columns hold 2.0, 3.5 and 1.5 yields 7.0 at
                // that timestamp.
                vals.Add(new DataLogValue(key, serie.Sum()));
            }

            return CreateTimeSerie(vals);

        }


        #endregion private Methods

    }
}
