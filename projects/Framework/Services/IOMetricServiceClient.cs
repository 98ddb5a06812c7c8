/*
 * Queues metric readings in memory and posts them in batches to a remote metrics HTTP API, and
 * runs Flux queries against the same API, turning the JSON reply into DataLogResult lists. Init
 * runs when a LicenseLoadedMessage arrives. It reads the API token (only with a valid license),
 * the bucket and the installation id, then starts a background loop. AddMeasure only enqueues. The
 * loop wakes every WorkerThreadSleepTime ms and, once initialized, dequeues up to
 * WorkerThreadBatchSize items, posts them, and puts them back if posting throws. Queries return an
 * empty string or list when not initialized or on error.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public class IOMetricServiceClient : IIOMetricServiceClient
    {
        /// <summary>
        /// Ends with a slash, so relative URLs such as "AddMeasures?..." resolve under the
        /// IOMetricAPI path of the shared client.
        /// </summary>
        private static readonly Uri baseUri = new Uri("https://metrics-service.example/IOMetricAPI/");
        private static readonly HttpClient httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromMinutes(1),
            BaseAddress = baseUri
        };

        private readonly ILog log;
        private readonly IEnvironment environment;
        private readonly IMessenger messenger;

        // Configurations
        private string bucket;
        /// <summary>
        /// Stays empty until Init finds a valid license; it is stored URL-encoded so it can be
        /// placed straight into query strings.
        /// </summary>
        private string apiToken = "";
        private string installationId;

        /// <summary>
        /// Gates both posting in the worker loop and the two query methods; it is set only by Init
        /// with a valid license.
        /// </summary>
        private bool initialized;
        private string logSection = "IOMetricService";

        /// <summary>
        /// Uses the configured value only when the framework is initialized, the settings expose
        /// IOMetricSettings and the value is positive; otherwise the 60000 ms default applies, so a
        /// setting of 0 still gives one minute. It is re-read on every loop pass.
        /// </summary>
        private int WorkerThreadSleepTime => environment.FrameworkInitialized && TypeHelper.PropertyExist(environment.Settings, "IOMetricSettings") && environment.Settings.IOMetricSettings.WorkerThreadSleepTime > 0 ? environment.Settings.IOMetricSettings.WorkerThreadSleepTime : workerThreadSleepTime;

        /// <summary>
        /// Same fallback rule as the sleep time, with a default of 5000 items per batch.
        /// </summary>
        private int WorkerThreadBatchSize => environment.FrameworkInitialized && TypeHelper.PropertyExist(environment.Settings, "IOMetricSettings") && environment.Settings.IOMetricSettings.WorkerThreadBatchSize > 0 ? environment.Settings.IOMetricSettings.WorkerThreadBatchSize : workerThreadBatchSize;

        private int workerThreadSleepTime;
        private int workerThreadBatchSize;

        /// <summary>
        /// The worker loop checks this on each pass; clearing it ends the loop after the current
        /// sleep.
        /// </summary>
        private bool isRunning;
        private Task workThreadTask;
        /// <summary>
        /// A concurrent queue because AddMeasure callers and the worker thread use it at the same
        /// time.
        /// </summary>
        private ConcurrentQueue<SingleMetricValue> queue;

        public IOMetricServiceClient(IEnvironment environment, ILog log, IMessenger messenger)
        {
            // These ServicePointManager settings are process-wide and apply to every connection,
            // not just this client; only TLS 1.2 is offered.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            this.log = log;
            this.environment = environment;
            this.messenger = messenger;
            this.queue = new ConcurrentQueue<SingleMetricValue>();
            this.workerThreadSleepTime = (int) TimeSpan.FromMinutes(1).TotalMilliseconds;
            this.workerThreadBatchSize = 5000;
            // The work queue is started from Init, so nothing runs until the license message is
            // sent.
            this.messenger.Register<LicenseLoadedMessage>(this, this.Init);
        }

        public void StartWorkQueue()
        {
            // A second call while the loop runs returns without starting another loop.
            if (isRunning)
                return;
            isRunning = true;
            workThreadTask = Task.Run(WorkerThreadFunction);
        }

        public void StopWorkQueue()
        {
            isRunning = false;
            // Blocks until the loop notices isRunning is false, which can take a full sleep
            // interval plus any post in progress.
            workThreadTask?.Wait();
        }

        /// <summary>
        /// Bucket, installation id and the loop are set up whether or not the license is valid;
        /// without it the loop only sleeps. A repeated message hits the isRunning guard in
        /// StartWorkQueue.
        /// </summary>
        private void Init(LicenseLoadedMessage initMessage)
        {
            if (environment.LicenseHandler.HasValidRSEnergyLicense)
            {
                apiToken = HttpUtility.UrlEncode(environment.LicenseHandler.RSEnergyLicense.APIKey);
                this.initialized = true;
                LogInformation("IOMetricServiceClient - Initialized");
            }
            else
            {
                LogInformation("IOMetricServiceClient - No valid license found, skipping initialization");
            }

            // The bucket comes from InstallationID and doubles as the installationId parameter of
            // posts, while the installationId field comes from ID and is used as a tag.
            this.bucket = environment.Installation.InstallationID.ToString();
            LogInformation("IOMetricServiceClient - Installation ID: " + this.bucket);
            this.installationId = environment.Installation.ID.ToString();
            LogInformation("IOMetricServiceClient - Installation ID: " + this.installationId);
            this.StartWorkQueue();
            LogInformation("IOMetricServiceClient - Started work queue");
        }

        public void AddMeasure(dynamic metric, DateTime time, double value)
        {
            // Metrics without a physical quantity are dropped silently. Because metric is dynamic,
            // a missing member surfaces at runtime and is logged in the catch.
            if (metric?.PhysicalQuantity == null) return;
            try
            {
                var physicalQuantity = metric.PhysicalQuantity.Name;
                var tags = new Dictionary<string, string>();
                tags.Add("Metric", metric.ID.ToString());
                // Falls back to the environment when AddMeasure is called before Init has run.
                tags.Add("InstallationID", this.installationId ?? environment.Installation?.ID.ToString());
                // The physical quantity name becomes the measurement name, with Metric and
                // InstallationID as tags.
                var items = new List<SingleMetricValue> {new SingleMetricValue(time, value, physicalQuantity, tags) };

                EnqueueItems(items);
            }
            catch (Exception e)
            {
                LogException(e, "");
            }
        }

        public List<DataLogResult> QueryMeasurementAsync(
            string measurement,
            string field,
            DateTime start,
            DateTime end,
            Dictionary<string, string> tagFilters = null,
            string aggregatorFunction = null,
            TimeSpan? aggregateWindow = null,
            bool createEmpty = false,
            string extraFlux = null,
            string bucketName = null)
        {
            return QueryMeasurementAsync(measurement, field, start, end, tagFilters, aggregatorFunction, aggregateWindow, createEmpty, extraFlux, bucketName, true);
        }

        /// <summary>
        /// Should not be used, this should not need to be public; We need to limit the user to measurements and field to avoid deserialization problems
        /// </summary>
        public List<DataLogResult> QueryMeasurementAsync(string measurement, string field, DateTime start, DateTime end, Dictionary<string, string> tagFilters = null, string aggregatorFunction = null, TimeSpan? aggregateWindow = null, bool createEmpty = false, string extraFlux = null, string bucketName = null, bool async = true)
        {
            // Before Init this stays null, and EscapeFluxString passes null through.
            if (bucketName == null)
                bucketName = this.bucket;

            var flux = new StringBuilder();

            // Example: measurement "Energy", field "value", tag Metric=42 yields from(bucket),
            // range, a filter on _measurement == "Energy", one on _field == "value" and one on
            // r["Metric"] == "42".
            flux.AppendLine($"from(bucket: \"{EscapeFluxString(bucketName)}\")");
            flux.AppendLine($"  |> range(start: {ToInfluxTime(start)}, stop: {ToInfluxTime(end)})");
            flux.AppendLine($"  |> filter(fn: (r) => r._measurement == \"{EscapeFluxString(measurement)}\")");
            flux.AppendLine($"  |> filter(fn: (r) => r._field == \"{EscapeFluxString(field)}\")");

            if (tagFilters != null)
            {
                foreach (var tag in tagFilters)
                {
                    flux.AppendLine($"  |> filter(fn: (r) => r[\"{EscapeFluxString(tag.Key)}\"] == \"{EscapeFluxString(tag.Value)}\")");
                }
            }

            // Aggregation is added only when both a function and a window are given; a 2-hour
            // window becomes "every: 120m".
            if (!string.IsNullOrEmpty(aggregatorFunction) && aggregateWindow.HasValue)
            {
                // Use .TotalMinutes to respect larger than 60m, otherwise there will be new columns created by the function
                double totalMinutes = aggregateWindow.Value.TotalMinutes;
                // The function name goes in unescaped, for example "mean"; bool.ToString gives
                // "True", so it is lowercased into a Flux boolean.
                flux.AppendLine($"  |> aggregateWindow(every: {totalMinutes}m, fn: {aggregatorFunction}, createEmpty: {createEmpty.ToString().ToLowerInvariant()})");
            }

            // Appended verbatim as one more pipeline line.
            if (!string.IsNullOrEmpty(extraFlux))
                flux.AppendLine($"  {extraFlux}");

            string fluxForMeasurement = flux.ToString();

            // Send request via backend and deserialize
            if (async)
            {
                Task<string> task;
                task = this.GetMeasuresByQueryAsync(fluxForMeasurement);
                task.Wait();
                return DeserializeInfluxJson(task.Result);
            }

            return DeserializeInfluxJson(GetMeasuresByQuery(fluxForMeasurement));
        }

        private string ToInfluxTime(DateTime dt)
        {
            // Example: local 14:30:05 at UTC+2 becomes "2024-01-01T12:30:05Z"-style UTC text,
            // truncated to whole seconds.
            return dt.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
        }

        private static string EscapeFluxString(string value)
        {
            // Backslashes are doubled first so the backslashes added before quotes are not doubled
            // again; a"b becomes a\"b.
            return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Expects a JSON array whose items have a tags object and a values array of {time, value};
        /// empty or whitespace text or a JSON null gives an empty list.
        /// </summary>
        public List<DataLogResult> DeserializeInfluxJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return new List<DataLogResult>();

            // We should be able to type this with a InfluxDB.Net.Models.QueryResult or something similar
            // Unfortunately, the deserialization got some issues with the structure of "BackendResponse"
            dynamic response = JsonConvert.DeserializeObject(json);

            // If we have no items, just end
            if (response == null)
                return new List<DataLogResult>();

            List<DataLogResult> results = new List<DataLogResult>();
            foreach (var result in response)
            {
                // tag, AKA the serie ID is saved in each result item
                var tags = new Dictionary<string, string>();
                foreach (var tag in result.tags)
                {
                    // Tag values of any JSON type are stored as their string form.
                    tags.Add((string) tag.Name, (string) tag.Value.ToString());
                }

                List<DataLogValue> values = new List<DataLogValue>();

                foreach (var item in result.values)
                {
                    // turn it into a date in the assumed UTC timezone and finally move it to local
                    var localTime = item.time.Value.ToLocalTime();

                    values.Add(new DataLogValue(
                            localTime,
                            (double)item.value.Value
                        )
                    );

                }

                // Save this as a result
                results.Add(new DataLogResult(tags, values));

            }

            return results;
        }

        #region private functions

        /// <summary>
        /// Exceptions are logged and the loop goes on; the delay sits in finally so it also runs
        /// after an error and while not yet initialized.
        /// </summary>
        private void WorkerThreadFunction()
        {
            while (isRunning)
            {
                try
                {
                    if (initialized)
                    {
                        LogInformation("IO Metric worker thread is alive.");
                        HandleMetricQueue();
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
                finally
                {
                    Task.Delay(WorkerThreadSleepTime).Wait();
                }
            }
        }

        public void HandleMetricQueue()
        {
            // Returns fewer items than the batch size when the queue holds fewer.
            var itemsToPost = DequeueItems(WorkerThreadBatchSize);
            if (itemsToPost.Count > 0)
            {
                LogInformation($"Found {itemsToPost.Count} items to post from the queue");
                try
                {
                    PostItems(itemsToPost);
                }
                catch (Exception e)
                {
                    LogInformation($"ERROR: Unable to post items, reverting and putting back {itemsToPost.Count} items to the queue.");
                    // add back items to the queue
                    EnqueueItems(itemsToPost);
                    LogException(e);
                }
            }            
        }
        #endregion

        #region logging overloads

        private void LogInformation(string msg)
        {
            log.Information(msg, logSection);
        }

        private void LogException(Exception ex, string msg = "")
        {
            log.UnhandledException(msg, ex, logSection);
        }
        #endregion

        #region HTTP Methods

        private void PostItems(List<SingleMetricValue> items)
        {
            // The token was URL-encoded in Init; only the bucket is encoded here.
            string callUrl = $"AddMeasures?token={this.apiToken}&installationId={HttpUtility.UrlEncode(bucket)}";

            // Sends the whole batch as one JSON array body and blocks until the response arrives.
            var t = httpClient.PostAsJsonAsync(callUrl, items);
            t.Wait();

            if (t.Result.IsSuccessStatusCode)
            {
                LogInformation($"SUCCESS: Posted {items.Count} items to IOMetricService, successfully.");
            }
            else
            {
                // A non-success status becomes an exception, which HandleMetricQueue catches to
                // re-queue the batch.
                throw new Exception("Something when wrong posting the data.", t.Exception);
            }
        }

        /// <summary>
        /// Returns a JSON of a query executed on backend and returned as string;
        /// This is the recommended method to every time we call, without .Result, and go into another method that will await this call automatically;
        /// </summary>
        public async Task<string> GetMeasuresByQueryAsync(string query)
        {
            if (!this.initialized)
                return "";

            try
            {
                // Encoding keeps the newlines, quotes and pipes of the Flux text intact inside the
                // query string.
                query = HttpUtility.UrlEncode(query);

                string requestUrl = $"GetMeasures?token={this.apiToken}&query={query}";
                var response = await httpClient.GetAsync(requestUrl);

                HandleResponseCode(response);
                LogInformation("Executed query with success");
                // The logged URL masks the token.
                LogInformation(" - using request: " + $"GetMeasures?token=***&query={query}");
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                // On any exception an empty string goes back, which DeserializeInfluxJson turns
                // into an empty list.
                this.LogException(ex);
                return "";
            }
        }

        /// <summary>
        /// Returns a JSON of a query executed on backend and returned as string
        /// </summary>
        public string GetMeasuresByQuery(string query)
        {
            if (!this.initialized)
                return "";

            try
            {
                // The relative URL is appended to the base address by plain string concatenation,
                // which relies on the trailing slash.
                string requestUrl = $"GetMeasures?token={this.apiToken}&query={HttpUtility.UrlEncode(query)}";

                // using should help disposing resources
                using (WebResponse response = WebRequest.Create(httpClient.BaseAddress + requestUrl).GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                    return reader.ReadToEnd().ToString();

            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }

            return "";
        }
        #endregion

        #region helper methods

        private async void HandleResponseCode(HttpResponseMessage response)
        {
            // Returns at once for success codes; otherwise it reads the body and discards it.
            if (response.IsSuccessStatusCode)
                return;

            await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Items are added one at a time, so the worker can dequeue part of a list before the rest
        /// is added.
        /// </summary>
        private void EnqueueItems(List<SingleMetricValue> items)
        {
            foreach (var i in items)
            {
                this.queue.Enqueue(i);
            }
        }

        private List<SingleMetricValue> DequeueItems(int numberOfItems)
        {
            // The count is taken once. If TryDequeue fails because another consumer emptied the
            // queue, the list is shorter; with batch 5000 and 120 queued, 120 come back.
            numberOfItems = Math.Min(numberOfItems, this.queue.Count);
            List<SingleMetricValue> itemsToPost = new List<SingleMetricValue>();
            for(var i = 0; i < numberOfItems; i++)
            {
                SingleMetricValue item;
                if (queue.TryDequeue(out item))
                {
                    itemsToPost.Add(item);
                }
            }

            return itemsToPost;
        }

        #endregion
    }
}
