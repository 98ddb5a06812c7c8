/*
 * Runs a Titanium.Web.Proxy server that blocks configured URLs and answers GET requests from an
 * in-memory, time-limited byte cache. StartProxyServer creates the server, wires OnRequest and
 * OnResponse, and can start a timer that purges expired entries. OnResponse gets a lifetime from
 * CacheDuration and stores the body under the trimmed, lower-cased absolute URL. OnRequest looks
 * up that same key and replies from the cache on a hit. All state is static and shared, and
 * cacheLock guards the cache dictionary and the two rule dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Titanium.Web.Proxy;
using Titanium.Web.Proxy.EventArguments;
using Titanium.Web.Proxy.Helpers;
using Titanium.Web.Proxy.Models;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System.Net.Sockets;

namespace RSWebProxyService
{
	public class WebProxyService
	{
		static ProxyServer _proxyServerInstance = null;

		/// <summary>
		/// Throws rather than returning null when StartProxyServer has not yet created a server.
		/// </summary>
		private static ProxyServer ProxyServer
		{
			get
			{
				if (_proxyServerInstance != null)
					return _proxyServerInstance;

				throw new Exception("RS Production WebProxyService is not initialized, have you called WebProxyService.InitProxyServer(...)?");
			}
		}

		private static Timer _cacheCleanupTimer = null;

		/// <summary>
		/// Maps a lower-cased content-type fragment to seconds to live; CacheDuration matches these
		/// keys as substrings of the response content type.
		/// </summary>
		private static Dictionary<string, int> _contentCacheRules = new Dictionary<string, int>();
		private static Dictionary<string, int> _urlCacheRules = new Dictionary<string, int>();
		private static List<string> _urlExcludedCacheRules = new List<string>();
		private static List<string> _blockedUrls = new List<string>();
		private static List<string> _contentExcludedCacheRules = new List<string>();

		public static ILog Log { get; set; }

		/// <summary>
		/// The one monitor object that serialises access to cachedData and the cache rule
		/// dictionaries across proxy and timer threads.
		/// </summary>
		private static string cacheLock = "cacheLock";


		/// <summary>
		/// Detaches the handlers and stops the server but keeps _proxyServerInstance set, so the
		/// ProxyServer property still returns the stopped instance.
		/// </summary>
		public static void Dispose()
		{
			if (_proxyServerInstance != null)
			{
				_proxyServerInstance.BeforeRequest -= OnRequest;
				_proxyServerInstance.BeforeResponse -= OnResponse;
				_proxyServerInstance.ServerCertificateValidationCallback -= OnCertificateValidation;
				_proxyServerInstance.ClientCertificateSelectionCallback -= OnCertificateSelection;
				_proxyServerInstance.Stop();
			}
		}

		public static void AddContentTypeCacheRule(string type, int secondsToLive)
		{
			lock (cacheLock)
			{
				// Keys are trimmed and lower-cased, so rules differing only in case or spacing
				// collide; a repeat add is ignored and the first lifetime stays.
				if (!_contentCacheRules.ContainsKey(type.Trim().ToLower()))
					_contentCacheRules.Add(type.Trim().ToLower(), secondsToLive);
			}
		}
		/// <summary>
		/// Excluded cache by content type, ex: text/html
		/// </summary>
		/// <param name="type">Part of the content type, doesn't have to contain the whole mime type, ex: JPEG would match image/JPEG</param>
		public static void AddContentTypeExcludedCacheRule(string type)
		{
			// Lower-cased to match the lower-cased content type that OnResponse passes to
			// CacheDuration.
			_contentExcludedCacheRules.Add(type.ToLower().Trim());
		}
		/// <summary>
		/// Cache content matching url, a negative secondsToLive lives one hour, 10 = 10 seconds...
		/// </summary>
		/// <param name="secondsToLive">negative lives one hour, 10 = 10 seconds</param>
		public static void AddUrlCacheRule(string url,int secondsToLive)
		{
			lock (cacheLock)
			{
				if (!_urlCacheRules.ContainsKey(url.Trim().ToLower()))
					_urlCacheRules.Add(url.Trim().ToLower(), secondsToLive);
			}
		}
		/// <summary>
		/// Url to exclude from caching, if url contains content not cache
		/// </summary>
		public static void AddUrlExcludedCacheRule(string url)
		{
			_urlExcludedCacheRules.Add(url.ToLower().Trim());
		}

		public static void AddUrlBlock(string url)
		{
			// Stored as given, and OnRequest matches it as a case-sensitive substring of the
			// absolute URI.
			_blockedUrls.Add(url);
		}

		/// <summary>
		/// For example, StartProxyServer(8080, 5) listens on all interfaces at 8080 and purges
		/// every 5 minutes; an interval of zero or less skips the timer, so expired entries then go
		/// only when GetCachedBytes meets them.
		/// </summary>
		public static void StartProxyServer(int proxyPort = 8080,int cacheMaintenanceIntervalMinutes = 5)
		{
			InitAndStartProxyServer(proxyPort);

			if (cacheMaintenanceIntervalMinutes > 0)
			{
				InitAndStartCacheCleanup(TimeSpan.FromMinutes(cacheMaintenanceIntervalMinutes));
			}
		}


		static void InitAndStartCacheCleanup(TimeSpan timeBetweenRuns)
		{
			// The first run comes one interval after start and then repeats at that period on a
			// thread-pool thread.
			_cacheCleanupTimer = new Timer((e) =>
			{
				CleanupCache();
			}, null, timeBetweenRuns, timeBetweenRuns);
		}


		static void InitAndStartProxyServer(int knownProxyPort=8080,int transparentProxyPort=-1)
		{
			// A restart stops the previous server and detaches its handlers before the new
			// instance replaces it.
			if (_proxyServerInstance != null)
				Dispose();

			_proxyServerInstance = new ProxyServer("RS Production Web Proxy", "Example Company");
			_proxyServerInstance.TrustRootCertificate = true;
			_proxyServerInstance.BeforeRequest += OnRequest;
			_proxyServerInstance.BeforeResponse += OnResponse;

			if (knownProxyPort > 0)
			{
				var localEP = new ExplicitProxyEndPoint(System.Net.IPAddress.Any, knownProxyPort, true);
	
				_proxyServerInstance.AddEndPoint(localEP);
			}

			// StartProxyServer never passes this argument, so through that path only the explicit
			// endpoint is added.
			if (transparentProxyPort > 0)
			{
				var transparentEP = new TransparentProxyEndPoint(System.Net.IPAddress.Any, transparentProxyPort, true)
				{
					GenericCertificateName = "webproxy.example"
				};

				_proxyServerInstance.AddEndPoint(transparentEP);
			}

			_proxyServerInstance.Start();

			foreach (var ep in _proxyServerInstance.ProxyEndPoints)
				Console.WriteLine("Listening on '{0}' endpoint at Ip {1} and port: {2} ",
					ep.GetType().Name, ep.IpAddress, ep.Port);
		}

		private static Dictionary<Guid, string> requestBodyHistory
	= new Dictionary<Guid, string>();

		static Dictionary<string, CachedData> cachedData = new Dictionary<string, CachedData>();

		public static async Task OnRequest(object sender, SessionEventArgs e)
		{
			// A match sends a fixed HTML page and returns, so the request neither reaches the
			// cache nor goes upstream.
			if (_blockedUrls.Count > 0 && _blockedUrls.Any(x => e.WebSession.Request.RequestUri.AbsoluteUri.Contains(x)))
			{
				await e.Ok("<!DOCTYPE html><html><body><h1>Website Blocked</h1><p>This site is blocked by RS Production.</p></body></html>");
				return;
			}

			// Only GET uses the cache; on a miss nothing is sent, so the request goes upstream and
			// OnResponse may cache the reply.
			if (e.WebSession.Request.Method == "GET")
			{
				var value = GetCachedBytes(e.WebSession.Request.RequestUri.AbsoluteUri);

				if (value != null)
				{
					Console.WriteLine("Returning cached value (" + value.Count() + "B) " + e.WebSession.Request.RequestUri.AbsoluteUri);
					await e.Ok(value);
				}
			}
		}

		public static void CleanupCache()
		{
			lock (cacheLock)
			{
				// Iterates a snapshot so entries can be removed from the dictionary during the
				// loop.
				foreach (var pair in cachedData.ToList())
				{
					if (pair.Value.expires < DateTime.Now)
					{
						Console.WriteLine("Cache maintenance (" + pair.Value.data.Count() + "B): " + pair.Key);
						cachedData.Remove(pair.Key);
					}
				}
			}
		}

		static byte[] GetCachedBytes(string url)
		{
			// Same normalisation as the key AddToCache receives from OnResponse, so lookups and
			// stores agree.
			var urlKey = url.Trim().ToLower();

			lock (cacheLock)
			{
			if (cachedData.ContainsKey(urlKey))
			{
				// An entry is still served when its expiry equals the current time; an older one
				// is removed on read, and the inner lock re-enters the monitor already held.
				if (cachedData[urlKey].expires >= DateTime.Now)
					return cachedData[urlKey].data;
				else
				{
					lock (cacheLock)
					{
						if (cachedData.ContainsKey(urlKey))
						{
							cachedData.Remove(urlKey);
						}
					}
				}
			}
			}

			return null;
		}

		/// <summary>
		/// Returns seconds to live, where 0 means do not cache and a negative value means one hour
		/// in OnResponse. Exclusions win, then URL rules, then content rules: with URL rule "site"
		/// at 30 and content rule "image" at 600, an image from that site gets 30.
		/// </summary>
		static int CacheDuration(string url, string contentType)
		{
			if (_urlExcludedCacheRules.Any(x => url.Contains(x)))
				return 0;

			if (_contentExcludedCacheRules.Any(x => contentType.Contains(x)))
				return 0;

			string key = _urlCacheRules.Keys.FirstOrDefault(x => url.Contains(x));
			if (key != null)
				return _urlCacheRules[key];

			key = _contentCacheRules.Keys.FirstOrDefault(x => contentType.Contains(x));
			if (key != null)
				return _contentCacheRules[key];


			return 0;
		}



		static bool AddToCache(string url, byte[] newData, DateTime experationDate)
		{
			lock (cacheLock)
			{
				try
				{
					CachedData data = new CachedData()
					{
						data = newData,
						expires = experationDate
					};

					// The indexer overwrites any existing entry for the same URL.
					cachedData[url] = data;

					return true;
				}
				catch (Exception e)
				{
					Console.WriteLine("Cache exception: " + e.ToString());
					return false;
				}

			}
		}

		static void ClearCache()
		{
			lock (cacheLock)
			{
				cachedData.Clear();
				// Forces a collection so the dropped byte arrays are reclaimed at once.
				GC.Collect();
			}
		}

		/// <summary>
		/// Caches the response body when the status is 200 and a cache rule matches the url or content type
		/// </summary>
		public static async Task OnResponse(object sender, SessionEventArgs e)
		{
			//read response headers
			var responseHeaders = e.WebSession.Response.ResponseHeaders;

			// The status is compared as a string, so only 200 responses are considered for
			// caching.
			if (e.WebSession.Response.ResponseStatusCode == "200")
			{
				var contentType = e.WebSession.Response.ContentType;
				var absoluteUrl = e.WebSession.Request.RequestUri.AbsoluteUri;

				if (contentType != null && absoluteUrl != null)
				{
					var cacheLiveTime = CacheDuration(absoluteUrl.Trim().ToLower(), contentType.Trim().ToLower());

					if (cacheLiveTime != 0)
					{
						try
						{
							var assertContent = await e.GetResponseBody();

							// Empty bodies are never cached.
							if (assertContent.Count() != 0)
							{
								// A lifetime of -5 gives an expiry one hour from now; a lifetime
								// of 30 gives thirty seconds from now.
								if (AddToCache(absoluteUrl.Trim().ToLower(), assertContent, (cacheLiveTime<0?DateTime.Now.AddHours(1):DateTime.Now.AddSeconds(cacheLiveTime))))
								{
									Console.WriteLine("CACHED " + assertContent.Count() + "B " + e.WebSession.Response.ContentType.Trim().ToLower() + " from: " + absoluteUrl);
								}
								else
								{
									// A failed store clears the whole cache, not just this entry.
									ClearCache();
								}
							}
						}
						catch (Exception e1)
						{
							Console.WriteLine("Web Proxy Exception: " + e1.Message.ToString());

							// Other exceptions are only logged; running out of memory also empties
							// the cache.
							if (e1 is OutOfMemoryException)
							{
								ClearCache();
							}
						}
					}
				}
			}
		}

		// Allows overriding default certificate validation logic
		public static Task OnCertificateValidation(object sender, CertificateValidationEventArgs e)
		{
			// set IsValid to true/false based on Certificate Errors
			e.IsValid = e.SslPolicyErrors == SslPolicyErrors.None;
			return Task.FromResult(0);
		}

		// Allows overriding default client certificate selection logic during mutual authentication
		public static Task OnCertificateSelection(object sender, CertificateSelectionEventArgs e)
		{
			// set e.clientCertificate to override

			return Task.FromResult(0);
		}

		/// <summary>
		/// Pairs a cached body with its local-time expiry.
		/// </summary>
		private struct CachedData
		{
			public DateTime expires;
			public byte[] data;
		}
	}
}
