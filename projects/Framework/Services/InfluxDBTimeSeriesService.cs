/*
 * Writes and reads time series through the InfluxDB v2 HTTP API. Writes turn each DataLogValue
 * into one line-protocol line and post the batch to the write endpoint. The first dimension is the
 * measurement and later dimension pairs are tags. The synchronous write methods wait on the post
 * and throw through HandleResult on a non-success status. Queries post Flux text to the query
 * endpoint and pass the response body on to parsing. Every request goes through one lazily built
 * HttpClient that carries the token header.
 */
using Library.DataProxy.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections;
using Environment = System.Environment;
using System.Text;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Utils.Time;

namespace ALNEVIO.RSProduction.Framework.Services
{
	public class InfluxDBTimeSeriesService : ITimeSeriesService
	{
		/// <summary>
		/// Connection settings set by the constructor: apiUrl is the server base, and organization
		/// and bucket are put into the endpoint URLs as query parameters.
		/// </summary>
		string apiUrl;
		string bucket;
		string apiToken;
		string organization;
		/// <summary>
		/// The Authorization header reads apiToken when the client is first built, not when the
		/// service is constructed.
		/// </summary>
		readonly Lazy<HttpClient> sharedHttpClient;


		public InfluxDBTimeSeriesService(string apiUrl, string apiToken, string bucket, string orgranization)
		{
			this.apiUrl = apiUrl;
			this.bucket = bucket;
			this.apiToken = apiToken;
			this.organization = orgranization;
			this.sharedHttpClient = new Lazy<HttpClient>(() => new HttpClient() { DefaultRequestHeaders = { { "Authorization", "Token " + this.apiToken } } });

			// This sets TLS 1.2 on ServicePointManager for the whole process, not only for this
			// service, and does so each time an instance is constructed.
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
		}

		/// <summary>
		/// Comma separator used by Parse, ParseCsv and ParseInfluxLineProtocol to split columns.
		/// </summary>
		readonly char[] ColumnSeparators = new char[] { ',' };

		private HttpClient GetHTTPClient()
		{
			// One client is built on first use and shared by all requests.
			return sharedHttpClient.Value;
		}

		
		
		/// <summary>
		/// Appends one entry and no newline. An empty dimensions array throws here. Tags are
		/// written only when the array has an odd length of three or more. For example,
		/// {"cpu","host","a"} with value 0.5 gives "cpu,host=a Data=0.5 " and then the timestamp.
		/// {"cpu","host"} gives "cpu Data=0.5 " with no tag.
		/// </summary>
		private void AppendLineProtocolLine(StringBuilder sb, DateTime timestamp, double value, params string[] dimensions)
		{
			//e.g "cpu,host=serverA,region=us_west value=0.64 1434055562000000000"

			sb.Append(dimensions[0]);

			if ((dimensions.Length % 2) != 0 && dimensions.Length > 2)
			{
				for (int i = 1; i < dimensions.Length; i += 2)
				{
					sb.Append("," + dimensions[i] + "=" + dimensions[i + 1]);
				}
			}

			// Invariant culture keeps the decimal point a period on any locale. The field key is
			// always Data, and the time is converted to UTC before EpochAsString formats it.
			sb.Append($" Data={value.ToString(CultureInfo.InvariantCulture)} {timestamp.ToUniversalTime().EpochAsString()}");
		}


		private Task<HttpResponseMessage> WriteLineProtocolAsync(string bodyData)
		{
			var httpClient = GetHTTPClient();

			var query = new StringContent(bodyData);

			// precision=ns tells the server to read each line's timestamp as nanoseconds since the
			// epoch.
			return httpClient.PostAsync(apiUrl+ $"/api/v2/write?org={organization}&bucket={bucket}&precision=ns", query);
		}

		/// <summary>
		/// Reading Result blocks until the response arrives. On a non-success status it reads the
		/// body and throws an Exception holding the status code, the response text and the body.
		/// Otherwise it returns without doing anything.
		/// </summary>
		private void HandleResult(Task<HttpResponseMessage> response)
		{
			if (response.Result.IsSuccessStatusCode == false)
			{
				var readResult = response.Result.Content.ReadAsStringAsync();
				readResult.Wait();

				throw new Exception($"Status code: {response.Result.StatusCode} - {response.Result.ToString()} \n Message:\n {readResult.Result}");
			}
		}

		
		/// <summary>
		/// Builds the whole batch in memory, one line per point, each ending in a newline. It
		/// returns the post task without waiting, so the caller must inspect the status. An empty
		/// sequence posts an empty body.
		/// </summary>
		public Task<HttpResponseMessage> AddValuesAsync(IEnumerable<DataLogValue> dataPoints, params string[] dimensions)
		{
			try
			{
				var b = new StringBuilder();

				foreach (var dataPoint in dataPoints)
				{
					this.AppendLineProtocolLine(b, dataPoint.Time, dataPoint.Value, dimensions);
					b.AppendLine();
				}

				return WriteLineProtocolAsync(b.ToString());
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Failures, including a non-success status, are thrown to the caller.
		/// </summary>
		public void AddValues(IEnumerable<DataLogValue> dataPoints, params string[] dimensions)
		{
			try
			{
				// Wait surfaces transport failures as an AggregateException before HandleResult
				// checks the status code.
				var result = AddValuesAsync(dataPoints, dimensions);

				result.Wait();

				HandleResult(result);
			}
			catch (Exception)
			{
				throw;
			}
		}


		public void AddValue(DateTime timestamp, double value, params string[] dimensions)
		{
			try
			{
				// The single reading is wrapped in a one-element batch, so it takes the same
				// formatting, wait and status check as AddValues.
				var result = AddValuesAsync(new DataLogValue[] { new DataLogValue(timestamp, value) }, dimensions);

				result.Wait();

				HandleResult(result);
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Returns the post task as is. HandleResult is not applied, so a non-success status does
		/// not throw here.
		/// </summary>
		public Task<HttpResponseMessage> AddValueAsync(DateTime timestamp, double value, params string[] dimensions)
		{
			return AddValuesAsync(new DataLogValue[] { new DataLogValue(timestamp, value) }, dimensions);
		}

		public void AddValueAsync(DateTime now, int v1, string v2, string v3, string v4)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Always returns exactly one DataLogResult, built from the dimensions, -1 and GetValues
		/// for the same range and dimensions.
		/// </summary>
		public IEnumerable<DataLogResult> GetDataLogResults(DateTime start, DateTime end, params string[] dimensions)
		{
			return new List<DataLogResult>()
			{
				new DataLogResult(dimensions, -1,  GetValues(start, end, dimensions)),
			};
		}

		public DataLogResult GetDataLogValues(DateTime start, DateTime end, long hash)
		{
			throw new NotImplementedException();
		}


		public IEnumerable<DataLogResult> GetEmptyDataLogResults(params string[] dimensions)
		{
			throw new NotImplementedException();
		}

		public IEnumerable<DataLogResult> GetEmptyDataLogResults(DateTime start, DateTime end, params string[] dimensions)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// https://docs.influxdata.com/influxdb/v2.0/query-data/execute-queries/influx-api/
		/// </summary>
		/// <param name="query"></param>
		/// <returns></returns>
		public IEnumerable<DataLogResult> GetValuesByQuery(string query)
		{
			try
			{
				var httpClient = GetHTTPClient();

				// A null query posts an empty body. The application/vnd.flux content type marks
				// the body as Flux text.
				var content = new StringContent(query ?? "");
				content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.flux");

				var response = httpClient.PostAsync(apiUrl + $"/api/v2/query?org={organization}", content);
				// The status is checked before the body is read, so only a successful response
				// reaches ParseResult.
				response.Wait();
				HandleResult(response);

				var res = response.Result.Content.ReadAsStringAsync();
				res.Wait();

				return ParseResult(res.Result);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// The first line is taken as a header whose columns after the first become field names.
		/// Every later line is a row: column 0 goes through DateTime.Parse, and each further cell
		/// is stored as a double when double.TryParse accepts it in the current culture, else as
		/// the raw string. For example, header "time,a,b" with row cells "1.5,on" after the time
		/// gives a=1.5 as a double and b="on" as a string.
		/// </summary>
		private static QueryResult ParseQueryResult(string result)
		{
			QueryResult queryResult = new QueryResult();

			using (StringReader reader = new StringReader(result))
			{
				var line = "";

				while ((line = reader.ReadLine()) != null)
				{
					var columns = line.Split(',');

					var timestamps = columns.Skip(1).ToArray();
					var datapoints = columns.Skip(timestamps.Length + 1).ToArray();

					while ((line = reader.ReadLine()) != null)
					{
						var values = line.Split(',');

						var dp = new QueryResultDataPoint();
						dp.Time = DateTime.Parse(values[0]);

						for (int index = 0; index < timestamps.Length; index++)
						{
							double value;
							if (double.TryParse(values[index + 1], out value))
							{
								dp.Fields.Add(timestamps[index], value);
							}
							else
							{
								dp.Fields.Add(timestamps[index], values[index + 1]);
							}
						}

						for (int index = 0; index < datapoints.Length; index++)
						{
							dp.Tags.Add(datapoints[index], values[index + timestamps.Length + 1]);
						}

						queryResult.DataPoints.Add(dp);
					}
				}
			}

			return queryResult;
		}

		/// <summary>
		/// Runs lazily, only when enumerated. It yields one dictionary per line after the header,
		/// keyed by header column, and a repeated header name keeps its last value. An empty csv
		/// fails at the header split, and a row shorter than the header throws
		/// IndexOutOfRangeException.
		/// </summary>
		public IEnumerable<Dictionary<string, string>> Parse(string csv)
		{
			using (var reader = new StringReader(csv))
			{
				var headerLine = reader.ReadLine();
				var headerColumns = headerLine.Split(ColumnSeparators);

				string line;
				while ((line = reader.ReadLine()) != null)
				{
					var itemColumns = line.Split(ColumnSeparators);

					var item = new Dictionary<string, string>();

					for (var i = 0; i < headerColumns.Length; i++)
						item[headerColumns[i]] = itemColumns[i];

					yield return item;
				}
			}
		}

		/// <summary>
		/// Among lines starting with #, only those containing CREATE MEASUREMENT matter: the text
		/// between their first pair of double quotes becomes the measurement. A line starting with
		/// Time starts the data section. Every row after that needs a DateTime.Parse time, and its
		/// cells go through double.Parse, so a non-numeric cell throws.
		/// </summary>
		CsvData ParseCsv(string csv)
		{
			CsvData csvData = new CsvData();

			using (var reader = new StringReader(csv))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (line.StartsWith("#"))
					{
						if (line.Contains("CREATE MEASUREMENT"))
						{
							csvData.Measurement = line.Split('"')[1];
						}
					}
					else if (line.StartsWith("Time"))
					{
						// The field names come from the line after the Time line, not from the
						// Time line itself, and its first column is skipped to line up with the
						// time column.
						var datapointName = reader.ReadLine().Split(ColumnSeparators).Skip(1).ToArray();

						while ((line = reader.ReadLine()) != null)
						{
							var values = line.Split(ColumnSeparators);
							var dataPoint = new CsvDataPoint();
							dataPoint.Time = DateTime.Parse(values[0]);

							for (var i = 0; i < datapointName.Length; i++)
								dataPoint.Fields.Add(datapointName[i], double.Parse(values[i + 1]));

							csvData.DataPoints.Add(dataPoint);

						}
					}
				}
			}

			return csvData;
		}

		IEnumerable<InfluxLine> ParseInfluxLineProtocol(string data)
		{
			List <InfluxLine> influxLines = new List<InfluxLine>();

			using (var reader = new StringReader(data))
			{
				var headerLine = reader.ReadLine();
				var headerColumns = headerLine.Split(ColumnSeparators);

				string line;
				while ((line = reader.ReadLine()) != null)
				{
					var itemColumns = line.Split(ColumnSeparators);
				}

				return influxLines;
			}
		}

		IEnumerable<DataLogResult> ParseResult(string data)
		{
			ParseInfluxLineProtocol(data);

			return new List<DataLogResult>();
		}

		/// <summary>
		/// Builds a SELECT of the Data field from the measurement named by dimensions[0]. It is
		/// bounded inclusively by start and end converted to UTC, and tag conditions come from
		/// BuildWhereTagClause.
		/// </summary>
		public IEnumerable<DataLogValue> GetValues(DateTime start, DateTime end, params string[] dimensions)
		{
			string scaliarFieldName = dimensions[0];

			var s = start.ToUniversalTime();
			var e = end.ToUniversalTime();

			StringBuilder query = new StringBuilder();
			query.Append($"SELECT \"Data\" as Data FROM \"" + EscapeIdentifier(scaliarFieldName) + "\"");
			query.Append($" WHERE ");
			query.Append($"time >= {s} AND time <= {e}");
			BuildWhereTagClause(query, dimensions);

			return null;
		}

		/// <summary>
		/// Uses the same odd-length rule as AppendLineProtocolLine. For example, {"cpu","host","a"}
		/// appends AND "host"='a', and with two or fewer dimensions nothing is added.
		/// </summary>
		private void BuildWhereTagClause(StringBuilder query, params string[] dimensions)
		{
			if ((dimensions.Length % 2) != 0 && dimensions.Length > 2)
			{
				query.Append($" AND ");

				for (int i = 1; i < dimensions.Length; i += 2)
				{
					query.Append( "\"" + EscapeIdentifier(dimensions[i]) + "\"='" + EscapeStringLiteral(dimensions[i + 1])+"'");
				}
			}
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped, so the backslash added in front of a
		/// quote is not doubled again. For example, a"b becomes a\"b, and null becomes an empty
		/// string.
		/// </summary>
		private static string EscapeIdentifier(string identifier)
		{
			return (identifier ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		/// <summary>
		/// Same order as EscapeIdentifier, but for single quotes inside a quoted literal. For
		/// example, it's becomes it\'s.
		/// </summary>
		private static string EscapeStringLiteral(string literal)
		{
			return (literal ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
		}
	}
}
