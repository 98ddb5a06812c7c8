// Stands in for Titanium.Web.Proxy: the endpoints a proxy listens on and an HTTP header.
using System.Net;

namespace Titanium.Web.Proxy.Models
{
	/// <summary>An address and port the proxy listens on. Port 0 takes a free port, set here on Start.</summary>
	public abstract class ProxyEndPoint
	{
		protected ProxyEndPoint(IPAddress ipAddress, int port)
		{
			IpAddress = ipAddress;
			Port = port;
		}

		public IPAddress IpAddress { get; }

		public int Port { get; internal set; }
	}

	/// <summary>
	/// Endpoint that browsers are configured to use as their proxy: absolute-URI requests, and CONNECT,
	/// which this stand-in tunnels without decrypting (decryptSsl is accepted and not acted on).
	/// </summary>
	public class ExplicitProxyEndPoint : ProxyEndPoint
	{
		public ExplicitProxyEndPoint(IPAddress ipAddress, int port, bool decryptSsl)
			: base(ipAddress, port)
		{
		}
	}

	/// <summary>
	/// Endpoint that receives requests redirected to it (origin-form, target taken from the Host header).
	/// Only plain HTTP is served; decryptSsl and GenericCertificateName are accepted and not acted on.
	/// </summary>
	public class TransparentProxyEndPoint : ProxyEndPoint
	{
		public TransparentProxyEndPoint(IPAddress ipAddress, int port, bool decryptSsl)
			: base(ipAddress, port)
		{
		}

		public string GenericCertificateName { get; set; }
	}

	public class HttpHeader
	{
		public HttpHeader(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; }

		public string Value { get; set; }

		public override string ToString() => Name + ": " + Value;
	}
}
