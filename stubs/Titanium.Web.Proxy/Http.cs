// Stands in for Titanium.Web.Proxy: the request and response of one proxied exchange.
using System;
using System.Collections.Generic;
using Titanium.Web.Proxy.Helpers;
using Titanium.Web.Proxy.Models;

namespace Titanium.Web.Proxy.Http
{
	public class WebSession
	{
		internal WebSession(Request request)
		{
			Request = request;
		}

		public Request Request { get; }

		/// <summary>Null until the target has answered or a handler has set a response.</summary>
		public Response Response { get; internal set; }
	}

	public class Request
	{
		internal Request(string method, Uri requestUri, string httpVersion, List<HttpHeader> headers)
		{
			Method = method;
			RequestUri = requestUri;
			HttpVersion = httpVersion;
			RequestHeaders = headers;
		}

		public string Method { get; }

		public Uri RequestUri { get; }

		internal string HttpVersion { get; }

		internal List<HttpHeader> RequestHeaders { get; }

		internal byte[] Body { get; set; }
	}

	public class Response
	{
		internal Response(string httpVersion, string statusCode, string statusDescription, List<HttpHeader> headers, byte[] body)
		{
			HttpVersion = httpVersion;
			ResponseStatusCode = statusCode;
			ResponseStatusDescription = statusDescription;
			ResponseHeaders = headers;
			Body = body;
		}

		internal string HttpVersion { get; }

		/// <summary>The status code as sent, e.g. "200".</summary>
		public string ResponseStatusCode { get; }

		internal string ResponseStatusDescription { get; }

		public List<HttpHeader> ResponseHeaders { get; }

		public string ContentType => HttpHelper.GetHeader(ResponseHeaders, "Content-Type");

		/// <summary>The body as received (still content-encoded), without transfer framing.</summary>
		internal byte[] Body { get; set; }

		/// <summary>False for answers that carry no body whatever their headers say (HEAD, 1xx, 204, 304).</summary>
		internal bool HasBody { get; set; } = true;
	}
}
