/*
 * Converts logged readings between DataLogValue lists and Deedle time series keyed by DateTime. It
 * crops a log to a window, builds an even time grid, sums a series and formats a time as UTC.
 * Cropping builds a series with CreateTimeSerie, takes the window out of it, and turns it back
 * into a list with ConvertToDataLogList.
 */
using ALNEVIO.RSProduction.Framework.Collections;
using Deedle;
using System.Collections.Generic;
using System;
using System.Linq;
using ALNEVIO.RSProduction.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /*
     * General notes: 
     * 
     * Multiple problems occur when trying to calculate producing units
     * that contain triggered metrics. To avoid these problems we pick the latest 
     * event from the DataLogValue list if we need to reduce the data.
     * 
     */
    public partial class PowerCalculator : IPowerCalculator
    {
        private IEnumerable<DataLogValue> CropListToStartAndEnd(DateTime start, DateTime end, IEnumerable<DataLogValue> values)
        {
            // With no readings, the result is a flat zero line: one point at start and one at end,
            // both 0.
            if (values.Count() == 0)
            {
                return new DataLogValue[] { new DataLogValue(start, 0), new DataLogValue(end, 0) };
            }

            var timeSeries = CreateTimeSerie(values);
            var before = timeSeries.Before(start);
            var between = timeSeries.Between(start, end);
            var beforeEnd = timeSeries.Before(end);

            var list = ConvertToDataLogList(between);

            // Without a reading exactly at start, start gets the last value logged before it, or
            // 0; for example 09:50=5 and 10:05=7 with start 10:00 adds 10:00=5.
            if (between.IsEmpty || between.FirstKey() != start)
            {
                if (!before.IsEmpty)
                    list.Add(new DataLogValue(start, before.LastValue()));
                else
                    list.Add(new DataLogValue(start, 0));
            }


            // The same holds at end, so the value is carried flat up to the window's close.
            if (between.IsEmpty || between.LastKey() != end)
            {
                if (!beforeEnd.IsEmpty)
                    list.Add(new DataLogValue(end, beforeEnd.LastValue()));
                else
                    list.Add(new DataLogValue(end, 0));
            }

            // Boundary points are appended after the inner ones, so sorting restores time order.
            return list.OrderBy(x => x.Time);
        }

        /// <summary>
        /// Generate a List of DateTimes with the supplied period
        /// </summary>
        private static List<DateTime> GenerateTimeGroups(DateTime start, DateTime end, TimeSpan period)
        {
            List<DateTime> time = new List<DateTime>();
            // The end is inclusive; for example 00:00 to 01:00 every 30 minutes gives 00:00, 00:30
            // and 01:00.
            for (var date = start; date <= end; date = date + period)
            {
                time.Add(date);
            }
            return time;
        }

        private Series<DateTime, double> ResampleDataLogValuesToSeries(IEnumerable<DateTime> dates, IEnumerable<DataLogValue> dataLogValues)
        {
            return CreateTimeSerie(dataLogValues);
        }

        private List<DataLogValue> ConvertToDataLogList(Series<DateTime, double> series)
        {
            List<DataLogValue> dataLogValues = new List<DataLogValue>();
            if (series != null)
            {
                foreach (var key in series.Keys)
                {
                    if (series.ContainsKey(key))
                        dataLogValues.Add(new DataLogValue(key, series[key]));
                }
            }
            return dataLogValues;
        }

        private double CalculatekWh(Series<DateTime, double> series, TimeSpan period)
        {
            return series.Sum();
        }

        private string GetUTCString(DateTime dateTime)
        {
            // Converting before formatting keeps the literal Z suffix true; a time of Unspecified
            // kind is treated as local.
            return dateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
        }

    }

}
