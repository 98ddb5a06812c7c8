/*
 * Wraps an HTTP JSON data service: items are fetched by a type GUID with an optional filter path,
 * created with POST and updated with PUT against the base URL, and webhook bodies are built and
 * posted to a URL derived from that base. Every request gets a new HttpClient from GetHttpClient,
 * with gzip and deflate compressors, an optional proxy and automatic redirects turned off. After
 * each response, CheckPermanentRedirect raises PermanentRedirect with the absolute new address for
 * a 301 or 308, leaving any follow-up to subscribers. The base and webhook URLs are set only in
 * Configure, which the constructor calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Extensions.Compression.Client;
using System.Net.Http.Extensions.Compression.Core.Compressors;
using System.Net.Http.Extensions.Compression.Core.Interfaces;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;

namespace PriroRia.Services
{
    public class JsonDataService
    {
        private string _baseUrl = "";
        private long _timeout;
        private bool _proxyEnabled;
        private string _proxyAddress = "10.0.0.10";
        private int _proxyPort = 8080;
        private string _webhookUrl;

        public event EventHandler<PermanentRedirectEventArgs> PermanentRedirect;

        public JsonDataService(string baseUrl, long timeout = 30, bool proxyEnabled = false, string proxyAddress = "127.0.0.1", int proxyPort = 8080)
        {
            Configure(baseUrl, timeout, proxyEnabled, proxyAddress, proxyPort);
        }

        internal void Configure(string baseUrl, long timeout = 30, bool proxyEnabled = false, string proxyAddress = "127.0.0.1", int proxyPort = 8080)
        {
            this._baseUrl = baseUrl;
            this._webhookUrl = this._baseUrl.ToLower().Replace("data", "webhook");
            this._timeout = timeout;
            this._proxyEnabled = proxyEnabled;
            this._proxyAddress = proxyAddress;
            this._proxyPort = proxyPort;
        }

        /// <summary>
        /// Each parameter is read through dynamic as Item1 (name) and Item2 (value), like a
        /// two-item tuple, and a parameter without them fails at runtime. For example, ("abc",
        /// ("n", 5)) gives {"webhookId":"abc","n":"5"}. Repeated names are written twice, not
        /// merged.
        /// </summary>
        public string BuildWebhookBody(string webhookId, params dynamic[] parameters)
        {
            var pairs = new List<string>()
            {
                Jsonify("webhookId", webhookId)
            };
         
            foreach (var arg in parameters)
            {
                pairs.Add(Jsonify(arg.Item1, arg.Item2));
            }
            return "{" + String.Join(",", pairs) + "}";
        }
      
        private string Jsonify(string name, dynamic value)
        {
            // Values go in escaped and always as strings, e.g. ("count", 5) gives "count":"5".
            return JsonConvert.ToString(name ?? "") + ":" + JsonConvert.ToString(Convert.ToString((object)value));
        }

        public async Task<dynamic> ExecuteWebhook(string body)
        {
            // The call blocks until the POST completes. A non-2xx status, including a redirect
            // already reported through PermanentRedirect, throws here before the body is parsed.
            var response = PostString(_webhookUrl, body).Result;

            //// check a response
            response.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The URL is built from the type GUID plus an optional filter path. GetString throws on a
        /// non-2xx status, so the empty list covers only a null body string.
        /// </summary>
        public IEnumerable<dynamic> GetItems(Guid datatype, string lambdaExpression = "")
        {
            var url = BuildUrl(datatype, lambdaExpression);

            var data = GetString(url);

            if (data.Result != null)
            {
                var array = JsonConvert.DeserializeObject(data.Result);

                return array as IEnumerable<dynamic>;
            }

            return new List<dynamic>();
        }

        /// <summary>
        /// The PUT targets the base URL itself, so the JSON must identify the item. Any non-2xx
        /// status, redirects included, gives false.
        /// </summary>
        public bool UpdateItem(string jsonData)
        {
            var result = PutString(_baseUrl, jsonData).Result;

            if (result.IsSuccessStatusCode) return true;

            return false;
        }

        /// <summary>
        /// On a 2xx status this returns the parsed response body, and on any other status it
        /// returns null.
        /// </summary>
        public async Task<dynamic> CreateItem(string jsonData)
        {
            var result = PostString(_baseUrl, jsonData).Result;

            if (result.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject(await result.Content.ReadAsStringAsync());
            }
               
                return null;
        }

        private async Task<HttpResponseMessage> PutString(string url, string data)
        {
            // With the default completion option, HttpClient reads the whole body into a buffer,
            // so callers can still read Content after this client is disposed.
            using (var client = GetHttpClient())
            {
                // The timeout is in seconds, e.g. 30 gives 30 s. Zero or a negative value makes
                // this setter throw.
                client.Timeout = TimeSpan.FromSeconds(_timeout);

                var content = new StringContent(data, Encoding.UTF8, "application/json");
              
                var response = client.PutAsync(url, content).Result;
                CheckPermanentRedirect(url, response);

                return response;
            }
        }

        private async Task<HttpResponseMessage> PostString(string url, string data)
        {
            using (var client = GetHttpClient())
            {
                client.Timeout = TimeSpan.FromSeconds(_timeout);

                var content = new StringContent(data, Encoding.UTF8, "application/json");


                var response = client.PostAsync(url, content).Result;
                CheckPermanentRedirect(url, response);

                return response;           
            }
        }

        private async Task<string> GetString(string url)
        {
            using (var client = GetHttpClient())
            {
                client.Timeout = TimeSpan.FromSeconds(_timeout);

                // Only GET requests ask for JSON in the Accept header.
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));


                var response = client.GetAsync(url).Result;
                CheckPermanentRedirect(url, response);
                return response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Redirects are not followed: a permanent one (301, 308) is reported with its new address.
        /// </summary>
        private void CheckPermanentRedirect(string url, HttpResponseMessage response)
        {
            if ((response.StatusCode == HttpStatusCode.MovedPermanently || (int)response.StatusCode == 308) && response.Headers.Location != null)
            {
                PermanentRedirect?.Invoke(this, new PermanentRedirectEventArgs(new Uri(new Uri(url), response.Headers.Location).ToString()));
            }
        }

        private string BuildUrl(Guid dataType, string lambdaExpression = "")
        {
            // UrlPathEncode escapes spaces and non-ASCII characters, e.g. "x => x.A" becomes
            // "/filter/x%20=>%20x.A".
            var filterFragment = (string.IsNullOrEmpty(lambdaExpression))?"":"/filter/" + HttpUtility.UrlPathEncode(lambdaExpression);
            
            // The GUID is written in its hyphenated form. A base URL ending in "/" leads to a
            // doubled slash.
            return _baseUrl + "/" + dataType + filterFragment;
        }

        private HttpClient GetHttpClient()
        {
            // Proxy settings are read each time a client is made, so property changes affect the
            // next request. Both branches turn off AllowAutoRedirect, so redirects come back as
            // responses for CheckPermanentRedirect to see.
            if (_proxyEnabled)
            {
                var proxy = new WebProxy(_proxyAddress, _proxyPort);

                var handler = new HttpClientHandler
                    {
                        Proxy = proxy, AllowAutoRedirect = false
                    };

                var compressions = new ICompressor[] { new GZipCompressor(), new DeflateCompressor() };

                var clientHandler = new ClientCompressionHandler(handler, compressions);

                return new HttpClient(clientHandler);
                
            }
            else
            {
                var compressions = new ICompressor[] { new GZipCompressor(), new DeflateCompressor() };

                var clientHandler = new ClientCompressionHandler(new HttpClientHandler { AllowAutoRedirect = false }, compressions);

                return new HttpClient(clientHandler);
            }
          
        }

        /// <summary>
        /// Timeout is given in seconds and is applied to each new client.
        /// </summary>
        public long Timeout
        {
            get {
                return _timeout;
            }
            set
            {
                _timeout = value;
            }
        }
        public bool ProxyEnabled
        {
            get
            {
                return _proxyEnabled;
            }
            set
            {
                _proxyEnabled = value;
            }
        }

        public string ProxyAddress
        {
            get
            {
                return _proxyAddress;
            }
            set
            {
                _proxyAddress = value;
            }
        }

        public int ProxyPort
        {
            get
            {
                return _proxyPort;
            }
            set
            {
                _proxyPort = value;
            }
        }
    }
}
