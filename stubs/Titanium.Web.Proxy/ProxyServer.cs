// Stands in for Titanium.Web.Proxy: the proxy server, listening on TcpListeners and forwarding plain HTTP.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Titanium.Web.Proxy.EventArguments;
using Titanium.Web.Proxy.Helpers;
using Titanium.Web.Proxy.Http;
using Titanium.Web.Proxy.Models;

namespace Titanium.Web.Proxy
{
	/// <summary>
	/// HTTP proxy: each request is handed to BeforeRequest, forwarded to its target unless a handler
	/// answered it, and the answer handed to BeforeResponse before it goes back to the client.
	/// CONNECT (HTTPS) is tunnelled as it is, without events. Every answer closes the client connection.
	/// </summary>
	public class ProxyServer : IDisposable
	{
		const int IdleTimeoutMilliseconds = 60000;

		readonly List<TcpListener> _listeners = new List<TcpListener>();
		bool _running;

		/// <summary>The root certificate names are accepted; this stand-in makes no certificates.</summary>
		public ProxyServer(string rootCertificateName, string rootCertificateIssuerName)
		{
		}

		/// <summary>Accepted and not acted on: this stand-in makes no certificates to trust.</summary>
		public bool TrustRootCertificate { get; set; }

		public List<ProxyEndPoint> ProxyEndPoints { get; } = new List<ProxyEndPoint>();

		public event AsyncEventHandler<SessionEventArgs> BeforeRequest;

		public event AsyncEventHandler<SessionEventArgs> BeforeResponse;

		public event AsyncEventHandler<CertificateValidationEventArgs> ServerCertificateValidationCallback;

		public event AsyncEventHandler<CertificateSelectionEventArgs> ClientCertificateSelectionCallback;

		public void AddEndPoint(ProxyEndPoint endPoint)
		{
			ProxyEndPoints.Add(endPoint);
			if (_running)
				Listen(endPoint);
		}

		public void Start()
		{
			if (_running)
				return;
			_running = true;
			foreach (var endPoint in ProxyEndPoints)
				Listen(endPoint);
		}

		public void Stop()
		{
			_running = false;
			lock (_listeners)
			{
				foreach (var listener in _listeners)
					listener.Stop();
				_listeners.Clear();
			}
		}

		public void Dispose() => Stop();

		void Listen(ProxyEndPoint endPoint)
		{
			var listener = new TcpListener(endPoint.IpAddress, endPoint.Port);
			listener.Start();
			endPoint.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			lock (_listeners)
				_listeners.Add(listener);

			StartThread(() =>
			{
				while (true)
				{
					TcpClient client;
					try
					{
						client = listener.AcceptTcpClient();
					}
					catch (Exception)
					{
						return; // stopped
					}
					StartThread(() => HandleClient(client, endPoint));
				}
			});
		}

		static void StartThread(ThreadStart work)
		{
			new Thread(work) { IsBackground = true }.Start();
		}

		void HandleClient(TcpClient client, ProxyEndPoint endPoint)
		{
			using (client)
			{
				try
				{
					client.ReceiveTimeout = IdleTimeoutMilliseconds;
					var clientStream = client.GetStream();
					var clientReader = new BufferedStream(clientStream);

					var requestLine = HttpHelper.ReadLine(clientReader);
					var parts = requestLine?.Split(' ');
					if (parts == null || parts.Length < 3)
						return;
					var headers = HttpHelper.ReadHeaders(clientReader);

					if (parts[0] == "CONNECT")
					{
						if (endPoint is ExplicitProxyEndPoint)
							Tunnel(client, clientStream, clientReader, parts[1]);
						return;
					}

					Uri uri;
					var target = parts[1].StartsWith("/") ? "http://" + HttpHelper.GetHeader(headers, "Host") + parts[1] : parts[1]; // origin-form: transparent
					if (!Uri.TryCreate(target, UriKind.Absolute, out uri))
					{
						WriteError(clientStream, "400", "Bad Request", "The request names no target.");
						return;
					}

					if (string.Equals(HttpHelper.GetHeader(headers, "Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
					{
						HttpHelper.WriteMessage(clientStream, "HTTP/1.1 100 Continue", new List<HttpHeader>(), null);
						HttpHelper.RemoveHeader(headers, "Expect");
					}

					var request = new Request(parts[0], uri, parts[2], headers) { Body = HttpHelper.ReadBody(clientReader, headers, false) };
					var session = new SessionEventArgs(new WebSession(request));

					Raise(BeforeRequest, session);
					if (session.WebSession.Response == null)
					{
						try
						{
							session.WebSession.Response = Forward(request);
						}
						catch (Exception e) when (e is IOException || e is SocketException)
						{
							WriteError(clientStream, "502", "Bad Gateway", e.Message);
							return;
						}
						Raise(BeforeResponse, session);
					}

					WriteResponse(clientStream, session.WebSession.Response);
				}
				catch (Exception e)
				{
					Trace.WriteLine("Web proxy: " + e.Message);
				}
			}
		}

		void Raise(AsyncEventHandler<SessionEventArgs> handlers, SessionEventArgs session)
		{
			if (handlers == null)
				return;
			foreach (AsyncEventHandler<SessionEventArgs> handler in handlers.GetInvocationList())
				handler(this, session).GetAwaiter().GetResult();
		}

		/// <summary>Sends the request to its target on a new connection and reads the whole answer.</summary>
		static Response Forward(Request request)
		{
			var uri = request.RequestUri;
			// Targets other than http fail here and reach the client as 502 Bad Gateway, whereas
			// the real library also forwards https requests over TLS.
			if (uri.Scheme != Uri.UriSchemeHttp)
				throw new IOException("Only http targets are forwarded, not " + uri.Scheme + ".");

			using (var server = new TcpClient())
			{
				server.Connect(uri.Host, uri.Port);
				server.ReceiveTimeout = IdleTimeoutMilliseconds;
				var serverStream = server.GetStream();

				var headers = new List<HttpHeader>(request.RequestHeaders);
				HttpHelper.RemoveHeader(headers, "Proxy-Connection");
				HttpHelper.RemoveHeader(headers, "Keep-Alive");
				HttpHelper.SetHeader(headers, "Connection", "close");
				if (HttpHelper.GetHeader(headers, "Host") == null)
					headers.Insert(0, new HttpHeader("Host", uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port));
				if (request.Body.Length > 0 || HttpHelper.GetHeader(headers, "Transfer-Encoding") != null)
				{
					HttpHelper.RemoveHeader(headers, "Transfer-Encoding");
					HttpHelper.SetHeader(headers, "Content-Length", request.Body.Length.ToString());
				}
				HttpHelper.WriteMessage(serverStream, request.Method + " " + uri.PathAndQuery + " " + request.HttpVersion, headers, request.Body);

				var serverReader = new BufferedStream(serverStream);
				string[] status;
				List<HttpHeader> responseHeaders;
				do
				{
					var statusLine = HttpHelper.ReadLine(serverReader) ?? throw new IOException("The target closed the connection without an answer.");
					status = statusLine.Split(new[] { ' ' }, 3);
					if (status.Length < 2)
						throw new IOException("The target sent no HTTP answer.");
					responseHeaders = HttpHelper.ReadHeaders(serverReader);
				}
				while (status[1].StartsWith("1")); // interim answers such as 100 Continue

				bool hasBody = request.Method != "HEAD" && status[1] != "204" && status[1] != "304";
				var body = hasBody ? HttpHelper.ReadBody(serverReader, responseHeaders, true) : new byte[0];
				return new Response(status[0], status[1], status.Length > 2 ? status[2] : string.Empty, responseHeaders, body) { HasBody = hasBody };
			}
		}

		static void WriteResponse(Stream clientStream, Response response)
		{
			var headers = new List<HttpHeader>(response.ResponseHeaders);
			HttpHelper.RemoveHeader(headers, "Keep-Alive");
			HttpHelper.SetHeader(headers, "Connection", "close");
			if (response.HasBody)
			{
				HttpHelper.RemoveHeader(headers, "Transfer-Encoding");
				HttpHelper.SetHeader(headers, "Content-Length", response.Body.Length.ToString());
			}
			HttpHelper.WriteMessage(clientStream, response.HttpVersion + " " + response.ResponseStatusCode + " " + response.ResponseStatusDescription, headers, response.HasBody ? response.Body : null);
		}

		static void WriteError(Stream clientStream, string code, string description, string message)
		{
			var headers = new List<HttpHeader> { new HttpHeader("Content-Type", "text/plain; charset=utf-8") };
			WriteResponse(clientStream, new Response("HTTP/1.1", code, description, headers, Encoding.UTF8.GetBytes(message)));
		}

		/// <summary>Answers a CONNECT and passes bytes both ways unchanged until either side closes.</summary>
		static void Tunnel(TcpClient client, Stream clientStream, Stream clientReader, string target)
		{
			int colon = target.LastIndexOf(':');
			int port;
			if (colon < 0 || !int.TryParse(target.Substring(colon + 1), out port))
				port = 443;
			var host = colon < 0 ? target : target.Substring(0, colon);

			using (var server = new TcpClient())
			{
				try
				{
					server.Connect(host, port);
				}
				catch (SocketException e)
				{
					WriteError(clientStream, "502", "Bad Gateway", e.Message);
					return;
				}
				HttpHelper.WriteMessage(clientStream, "HTTP/1.1 200 Connection established", new List<HttpHeader>(), null);

				client.ReceiveTimeout = 0;
				var serverStream = server.GetStream();
				var upstream = Task.Run(() =>
				{
					Pump(clientReader, serverStream);
					try
					{
						server.Client.Shutdown(SocketShutdown.Send); // lets the target see the client's end
					}
					catch (Exception)
					{
					}
				});
				Pump(serverStream, clientStream);
				client.Close();
				server.Close();
				upstream.Wait();
			}
		}

		static void Pump(Stream from, Stream to)
		{
			try
			{
				from.CopyTo(to);
			}
			catch (Exception)
			{
				// either side closed
			}
		}
	}
}
