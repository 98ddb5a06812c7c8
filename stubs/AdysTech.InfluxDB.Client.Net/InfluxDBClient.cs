// Stands in for AdysTech.InfluxDB.Client.Net: a data point and a client that posts it as line protocol.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace AdysTech.InfluxDB.Client.Net
{
    public enum TimePrecision { Hours, Minutes, Seconds, MilliSeconds, MicroSeconds, NanoSeconds }

    /// <summary>A string field value.</summary>
    public class InfluxValueField
    {
        public InfluxValueField(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString()
        {
            return "\"" + (Value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }

    /// <summary>One point: measurement, tags, fields and time.</summary>
    public class InfluxDatapoint<T>
    {
        public DateTime UtcTimestamp { get; set; }
        public Dictionary<string, string> Tags { get; } = new Dictionary<string, string>();
        public Dictionary<string, T> Fields { get; } = new Dictionary<string, T>();
        public string MeasurementName { get; set; }
        public TimePrecision Precision { get; set; } = TimePrecision.Seconds;

        /// <summary>The point in line protocol, e.g. "m,tag=a field=\"x\" 1500000000".</summary>
        public string ConvertToInfluxLineProtocol()
        {
            var sb = new StringBuilder(Escape(MeasurementName));
            foreach (var tag in Tags)
                sb.Append(',').Append(Escape(tag.Key)).Append('=').Append(Escape(tag.Value));
            sb.Append(' ').Append(string.Join(",", Fields.Select(f => Escape(f.Key) + "=" + FieldValue(f.Value))));
            var ticks = (UtcTimestamp - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
            long divisor;
            switch (Precision)
            {
                case TimePrecision.Hours: divisor = TimeSpan.TicksPerHour; break;
                case TimePrecision.Minutes: divisor = TimeSpan.TicksPerMinute; break;
                case TimePrecision.Seconds: divisor = TimeSpan.TicksPerSecond; break;
                case TimePrecision.MilliSeconds: divisor = TimeSpan.TicksPerMillisecond; break;
                case TimePrecision.MicroSeconds: divisor = 10; break;
                default: divisor = 0; break;
            }
            sb.Append(' ').Append(divisor == 0 ? (ticks * 100).ToString(CultureInfo.InvariantCulture) : (ticks / divisor).ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        static string FieldValue(object value)
        {
            if (value is string s) return new InfluxValueField(s).ToString();
            if (value is bool b) return b ? "true" : "false";
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return value?.ToString() ?? "\"\"";
        }

        static string Escape(string text)
        {
            return (text ?? "").Replace(",", "\\,").Replace("=", "\\=").Replace(" ", "\\ ");
        }
    }

    /// <summary>Posts points to the server's /write endpoint with basic authentication.</summary>
    public class InfluxDBClient : IDisposable
    {
        readonly HttpClient _http = new HttpClient();
        readonly string _url;

        public InfluxDBClient(string url, string user, string password)
        {
            _url = url.TrimEnd('/');
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
        }

        public async Task<bool> PostPointAsync<T>(string dbName, InfluxDatapoint<T> point)
        {
            var precision = new Dictionary<TimePrecision, string> {
                { TimePrecision.Hours, "h" }, { TimePrecision.Minutes, "m" }, { TimePrecision.Seconds, "s" },
                { TimePrecision.MilliSeconds, "ms" }, { TimePrecision.MicroSeconds, "u" }, { TimePrecision.NanoSeconds, "ns" } }[point.Precision];
            var content = new StringContent(point.ConvertToInfluxLineProtocol(), Encoding.UTF8, "text/plain");
            var response = await _http.PostAsync(_url + "/write?db=" + Uri.EscapeDataString(dbName) + "&precision=" + precision, content);
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException("InfluxDB write failed: " + (int)response.StatusCode + " " + response.ReasonPhrase);
            return true;
        }

        public void Dispose()
        {
            _http.Dispose();
        }
    }
}
