/*
 * Queues time-stamped values with their dimension tags and uploads them in batches to a hub's
 * webhook endpoint, and reads logged series back through the same endpoint. Nothing is sent until
 * a FrameworkInitialized message arrives. Initialize then builds the URL from the first known hub
 * and the installation ID, sets _initialized and starts a background loop. AddValue only enqueues
 * under _addvalueLock; the loop drains up to _batchSize values per pass, hands them to AddValues
 * and blocks until that upload ends. Every request is a flat JSON object carrying a webhookId,
 * posted by DoWebCall, and query replies are parsed from their "Result" property.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils.JSON;
using Microsoft.Practices.Unity;
using Library.DataProxy.Model;
using DataRepositoryShared.Syncronization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ALNEVIO.RSProduction.Framework.Collections;
using Library.Utils;
using RSHubConnection = DataRepositoryShared.Syncronization.RSHubConnection;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using Newtonsoft.Json.Linq;

namespace ALNEVIO.RSProduction.Framework.Services
{
    /// <summary>
    /// Implements ITimeSeriesService over HTTP; the query methods block the caller until a reply
    /// arrives or the wait times out.
    /// </summary>
    public class RemoteTimeDataSeriesService : ITimeSeriesService
    {
        private Uri _baseUrl;
        private Uri _webhookUri;
        private bool _initialized;
        private IMessenger _messenger;
        private IEnvironment _environment;
        private IUnityContainer _container;
        private ILog _log;
        private IDispatcherHelper _dispatcher;
        /// <summary>
        /// Largest number of queued values sent in one upload.
        /// </summary>
        private int _batchSize = 200;
        /// <summary>
        /// Pause in milliseconds after each pass of the worker loop, whether or not anything was
        /// sent.
        /// </summary>
        private int _sleepTime = 1000;

        private readonly string _addvalueLock = "";
        /// <summary>
        /// Filled by AddValue and drained by WorkThread; every Enqueue and Dequeue happens under
        /// _addvalueLock.
        /// </summary>
        private Queue<QueuedValue> _queuedValues = new Queue<QueuedValue>();

        public RemoteTimeDataSeriesService(IUnityContainer container, IMessenger messenger, IDispatcherHelper dispatcher)
        {
            _container = container;
            _messenger = messenger;
            _environment = _container.Resolve<IEnvironment>();
            _log = _container.Resolve<ILog>();
            _dispatcher = dispatcher;
            // Hub settings are read only once the framework reports it is initialized, not in the
            // constructor.
            _messenger.Register<FrameworkInitialized>(this, Initialize);
        }

        private void Initialize(FrameworkInitialized msg)
        {
            // Unregistering first makes Initialize run only once even if the message is sent
            // again.
            _messenger.Unregister(this);
            var repo = _container.Resolve<IDataStore>();
            var hub = repo.CurrentSettings.KnownHubs.FirstOrDefault();
            // With no known hub the service stays uninitialized: no worker starts, AddValue keeps
            // queuing, and every query throws the WebException in DoWebCall.
            if (hub != null)
            {
                var installationId = repo.InstallationID.ToString();
                _baseUrl = new Uri(String.Format("http://{0}/{1}/", hub.URL, installationId));
                _webhookUri = new Uri(_baseUrl, "api/webhook/");
                _initialized = true;
                Task.Factory.StartNew(() => WorkThread());
            }
        }

        /// <summary>
        /// Runs until the environment shuts down; an exception in one pass is logged and the loop
        /// goes on.
        /// </summary>
        private void WorkThread()
        {

            while (!_environment.ShuttingDown)
            {
                try
                {
                    if (_queuedValues.Count > 0)
                    {
                        QueuedValue[] valuesToSend = null;
                        ManualResetEvent waitUntilSent = new ManualResetEvent(false);
                        lock (_addvalueLock)
                        {
                            // With 450 values queued, successive passes send 200, 200 and then 50,
                            // with one sleep between passes.
                            if (_queuedValues.Count <= _batchSize)
                            {
                                valuesToSend = _queuedValues.ToArray();
                                _queuedValues.Clear();
                            }
                            else
                            {
                                valuesToSend = new QueuedValue[_batchSize];
                                for (int i = 0; i < _batchSize; i++)
                                {
                                    valuesToSend[i] = _queuedValues.Dequeue();
                                }
                            }

                            // The loop waits on waitUntilSent below, so only one batch is in
                            // flight at a time; AddValues sets it in its finally block, so a
                            // failed upload still releases the loop.
                            Task.Factory.StartNew(() => AddValues(valuesToSend, waitUntilSent));
                        }
                        waitUntilSent.WaitOne();
                    }
                    Thread.Sleep(_sleepTime);
                }
                catch (Exception ex)
                {
                    _log.UnhandledException(ex, "WorkThread");
                }
            }
        }

        /// <summary>
        /// Each value becomes "UTC time|value|dimensions", e.g. 3.5 tagged "a","b" gives
        /// "&lt;time&gt;|3.5|a,b", and the entries are joined with "§". The invariant culture keeps
        /// "." as the decimal separator. A failed upload is logged, and the batch is not put back
        /// in the queue.
        /// </summary>
        private void AddValues(QueuedValue[] values, ManualResetEvent finshed)
        {
            try
            {
                var valueStr = new string[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    valueStr[i] = String.Format("{0}|{1}|{2}", JsonService.DateTimeToUniversalTimeString(values[i].Value.Time), values[i].Value.Value.ToString(CultureInfo.InvariantCulture), String.Join(",", values[i].Dimensions));
                }
                var allValues = string.Join("§", valueStr);
                const string hook = "086ffd33-f508-48fc-b921-ad3d1aadac20";
                var body = BuildBody(hook, Tuple.Create("values", allValues));

                var webResult = DoWebCall(body, _addvalueLock);
            }
            catch (Exception ex)
            {
                _log.UnhandledException(ex, "AddValues");
            }
            finally
            {
                finshed.Set();
            }
        }

        /// <summary>
        /// Both name and value are written as JSON string literals, so a number value such as hash
        /// 42 becomes "hash":"42".
        /// </summary>
        private string jsonify(string name, object value)
        {
            return string.Format("{0}:{1}", JsonConvert.ToString(name), JsonConvert.ToString(Convert.ToString(value)));
        }

        /// <summary>
        /// Removes every double quote, not just surrounding ones.
        /// </summary>
        private string unescape(string value)
        {
            return value.Replace("\"", "");
        }

        /// <summary>
        /// The parameters are dynamic so tuples with different value types can be passed together;
        /// Item1 and Item2 are bound at runtime. For example, ("dimensions","a,b") gives
        /// {"webhookId":"&lt;id&gt;","dimensions":"a,b"}.
        /// </summary>
        private string BuildBody(string id, params dynamic[] parameters)
        {
            var values = new List<string>();
            values.Add(jsonify("webhookId", id));
            foreach (dynamic obj in parameters)
            {
                values.Add(jsonify(obj.Item1, obj.Item2));
            }
            return "{" + string.Join(",", values) + "}";
        }

        /// <summary>
        /// Expects "Result" to be an array of objects; if it is missing, the "as JArray" yields
        /// null and the foreach throws.
        /// </summary>
        private List<DataLogResult> ParseDataLogs(string result)
        {
            var list = new List<DataLogResult>();
            dynamic json = JsonConvert.DeserializeObject(result);
            foreach (dynamic jobj in json["Result"] as JArray)
            {
                list.Add(ParseDataLog(jobj));
            }
            return list;
        }

        /// <summary>
        /// Unlike ParseDataLogs, a reply without "Result" yields an empty list.
        /// </summary>
        private List<DataLogValue> ParseValues(string result)
        {
            dynamic json = JsonConvert.DeserializeObject(result);
            var list = new List<DataLogValue>();
            if (json["Result"] != null)
            {
                foreach (dynamic jobj in json["Result"] as JArray)
                {
                    // The parsed time is marked as UTC and then converted to local time.
                    DateTime dt = DateTime.SpecifyKind(DateTime.Parse(jobj["Time"].ToString()), DateTimeKind.Utc).ToLocalTime();
                    var val = (double)jobj["Value"];
                    list.Add(new DataLogValue(dt, val));
                }
            }
            return list;
        }

        /// <summary>
        /// Takes the raw reply text when "Result" is a single object; because value is dynamic, the
        /// overload below is chosen at runtime.
        /// </summary>
        private DataLogResult ParseDataLog(string result)
        {
            dynamic json = JsonConvert.DeserializeObject(result);
            dynamic value = json["Result"];
            return ParseDataLog(value);
        }

        private DataLogResult ParseDataLog(dynamic jobj)
        {
            dynamic hash = jobj["Hash"];
            // Dimension strings have all double quotes stripped; the hash is cast to long when the
            // result is built below.
            var dims = ((JArray)jobj["Dimensions"]).Select(x => unescape(x.ToString())).ToArray();
            var values = new List<DataLogValue>();
            if (jobj["Values"] != null)
            {
                foreach (dynamic val in jobj["Values"] as JArray)
                {
                    DateTime dt = DateTime.SpecifyKind(DateTime.Parse(val["Time"].ToString()), DateTimeKind.Utc).ToLocalTime();
                    var value = (double)val["Value"];
                    values.Add(new DataLogValue(dt, value));
                }
            }
            return new DataLogResult(dims, (long)hash, values);
        }

        /// <summary>
        /// Only enqueues, with no network call and no check of _initialized; the worker sends the
        /// value later.
        /// </summary>
        public void AddValue(DateTime time, double value, params string[] dimensions)
        {
            lock (_addvalueLock)
            {
                _queuedValues.Enqueue(new QueuedValue() { Value = new DataLogValue(time, value), Dimensions = dimensions });
            }
        }

        /// <summary>
        /// Blocks the caller while the request runs; a transport error is rethrown to the caller as
        /// is.
        /// </summary>
        public IEnumerable<DataLogResult> GetDataLogResults(DateTime start, DateTime end, params string[] dimensions)
        {
            const string hook = "79632763-1c50-4ec6-b132-38c7d76a03b9";
            var body = BuildBody(hook,
                Tuple.Create("start", JsonService.DateTimeToUniversalTimeString(start)),
                Tuple.Create("end", JsonService.DateTimeToUniversalTimeString(end)),
                Tuple.Create("dimensions", string.Join(",", dimensions)));

            var webResult = DoWebCall(body, _addvalueLock);
            if (webResult.Error == null)
            {
                return ParseDataLogs(webResult.Result);
            }
            else
            {
                throw webResult.Error;
            }
        }

        /// <summary>
        /// The hash goes into the body as a decimal string through jsonify.
        /// </summary>
        public DataLogResult GetDataLogValues(DateTime start, DateTime end, long hash)
        {
            const string hook = "cf2bc55f-6f7a-449e-b908-2af82f7e18a2";
            var body = BuildBody(hook,
                Tuple.Create("start", JsonService.DateTimeToUniversalTimeString(start)),
                Tuple.Create("end", JsonService.DateTimeToUniversalTimeString(end)),
                Tuple.Create("hash", hash));

            var webResult = DoWebCall(body, _addvalueLock);
            if (webResult.Error == null)
            {
                return ParseDataLog(webResult.Result);
            }
            else
            {
                throw webResult.Error;
            }
        }

        /// <summary>
        /// Same pattern as GetDataLogResults but with a different webhook ID and no time range.
        /// </summary>
        public IEnumerable<DataLogResult> GetEmptyDataLogResults(params string[] dimensions)
        {
            const string hook = "4655cfe4-00c7-4ba5-a0bd-72960f420e17";

            var body = BuildBody(hook,
                Tuple.Create("dimensions", string.Join(",", dimensions)));

            var webResult = DoWebCall(body, _addvalueLock);
            if (webResult.Error == null)
            {
                return ParseDataLogs(webResult.Result);
            }
            else
            {
                throw webResult.Error;
            }
        }

        /// <summary>
        /// Same request fields as GetDataLogResults, sent under a different webhook ID.
        /// </summary>
        public IEnumerable<DataLogResult> GetEmptyDataLogResults(DateTime start, DateTime end, params string[] dimensions)
        {
            const string hook = "0c27e825-7d7a-40d1-a17f-f6a71ba70c28";

            var body = BuildBody(hook,
                Tuple.Create("start", JsonService.DateTimeToUniversalTimeString(start)),
                Tuple.Create("end", JsonService.DateTimeToUniversalTimeString(end)),
                Tuple.Create("dimensions", string.Join(",", dimensions)));

            var webResult = DoWebCall(body, _addvalueLock);
            if (webResult.Error == null)
            {
                return ParseDataLogs(webResult.Result);
            }
            else
            {
                throw webResult.Error;
            }
        }

        /// <summary>
        /// Returns bare values instead of DataLogResult objects, parsed by ParseValues.
        /// </summary>
        public IEnumerable<DataLogValue> GetValues(DateTime start, DateTime end, params string[] dimensions)
        {
            const string hook = "ea9cd7b8-18a4-44b6-aace-8f4802783fcf";

            var body = BuildBody(hook,
                Tuple.Create("start", JsonService.DateTimeToUniversalTimeString(start)),
                Tuple.Create("end", JsonService.DateTimeToUniversalTimeString(end)),
                Tuple.Create("dimensions", string.Join(",", dimensions)));

            var webResult = DoWebCall(body, _addvalueLock);
            if (webResult.Error == null)
            {
                return ParseValues(webResult.Result);
            }
            else
            {
                throw webResult.Error;
            }
        }

        /// <summary>
        /// Each call uses a new WebClient, posts the JSON body with a bearer token that GUIDHelper
        /// derives from the installation ID, and passes the WebResult as user state so the
        /// completion handler can fill it. The inner task waits up to 60 seconds for the reply, but
        /// this method waits only 10. If the reply is still pending at that point, the returned
        /// WebResult has both Result and Error null.
        /// </summary>
        private WebResult DoWebCall(string body, object lockVariable)
        {
            if (!_initialized) throw new WebException("URL not yet initialized");
            WebResult result = new WebResult();
            var updserver = new WebClient();
            updserver.Headers["Content-type"] = "application/json";
            var userID = GUIDHelper.GetGUIDFromString("*RS TimeSeries generated user id " + _environment.InstallationID.ToString());
            updserver.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + userID.ToString());
            updserver.Encoding = Encoding.UTF8;
            updserver.UploadStringCompleted += client_UploadStringCompleted;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    updserver.UploadStringAsync(_webhookUri, "POST", body, result);
                    result.Wait();
                }
                catch (Exception ex)
                {
                    result.Error = ex;
                }
                finally
                {
                    // Detached in finally so the handler is removed even when the upload throws.
                    updserver.UploadStringCompleted -= client_UploadStringCompleted;
                }
            }).Wait(10000);
            return result;
        }

        /// <summary>
        /// Copies the error, and the reply text only on success without cancellation, into the
        /// WebResult, then sets ReadyFlag to release the waiting task.
        /// </summary>
        private void client_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            try
            {
                var wr = (WebResult)e.UserState;
                wr.Error = e.Error;
                if (e.Error == null && !e.Cancelled) wr.Result = e.Result;
                wr.ReadyFlag.Set();
            }
            catch (Exception ex)
            {
                _log.UnhandledException(ex, "client_UploadStringCompleted");
            }
        }

        /// <summary>
        /// Per-request state shared between the task in DoWebCall and the completion handler.
        /// </summary>
        private class WebResult
        {
            public WebResult()
            {
                ReadyFlag = new ManualResetEvent(false);
            }
            public string Result { get; set; }
            public ManualResetEvent ReadyFlag { get; private set; }
            public Exception Error { get; internal set; }

            /// <summary>
            /// Returns after the timeout even if ReadyFlag was never set, leaving Result and Error
            /// unset.
            /// </summary>
            public void Wait(int timeout = 60000)
            {
                ReadyFlag.WaitOne(timeout);
            }
        }

        /// <summary>
        /// One pending value with its dimension tags, as it waits in _queuedValues.
        /// </summary>
        public class QueuedValue
        {
            public DataLogValue Value { get; set; }
            public string[] Dimensions { get; set; }
        }
    }
}
