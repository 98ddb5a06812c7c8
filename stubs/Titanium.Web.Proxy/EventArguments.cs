// Stands in for Titanium.Web.Proxy: the arguments handed to the proxy's event handlers.
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Text;
using System.Threading.Tasks;
using Titanium.Web.Proxy.Helpers;
using Titanium.Web.Proxy.Http;
using Titanium.Web.Proxy.Models;

namespace Titanium.Web.Proxy.EventArguments
{
	public delegate Task AsyncEventHandler<in TEventArgs>(object sender, TEventArgs e);

	/// <summary>One request passing through the proxy, handed to BeforeRequest and BeforeResponse.</summary>
	public class SessionEventArgs : EventArgs
	{
		internal SessionEventArgs(WebSession webSession)
		{
			WebSession = webSession;
		}

		public WebSession WebSession { get; }

		/// <summary>Answers with 200 and this HTML; from BeforeRequest the target is then not asked.</summary>
		public Task Ok(string html)
		{
			var headers = new List<HttpHeader> { new HttpHeader("Content-Type", "text/html; charset=utf-8") };
			WebSession.Response = new Response("HTTP/1.1", "200", "OK", headers, Encoding.UTF8.GetBytes(html ?? string.Empty));
			return Task.FromResult(0);
		}

		/// <summary>Answers with 200 and these bytes; from BeforeRequest the target is then not asked.</summary>
		public Task Ok(byte[] result)
		{
			WebSession.Response = new Response("HTTP/1.1", "200", "OK", new List<HttpHeader>(), result ?? new byte[0]);
			return Task.FromResult(0);
		}

		/// <summary>The response body with its content encoding (gzip, deflate) undone.</summary>
		public Task<byte[]> GetResponseBody()
		{
			var response = WebSession.Response;
			if (response == null)
				throw new InvalidOperationException("No response has been received yet.");

			return Task.FromResult(HttpHelper.Decode(response.Body, HttpHelper.GetHeader(response.ResponseHeaders, "Content-Encoding")));
		}
	}

	/// <summary>Raised for server certificates; never raised here, as this stand-in makes no TLS connections.</summary>
	public class CertificateValidationEventArgs : EventArgs
	{
		public SslPolicyErrors SslPolicyErrors { get; set; }

		public bool IsValid { get; set; }
	}

	/// <summary>Raised for client certificates; never raised here, as this stand-in makes no TLS connections.</summary>
	public class CertificateSelectionEventArgs : EventArgs
	{
	}
}
