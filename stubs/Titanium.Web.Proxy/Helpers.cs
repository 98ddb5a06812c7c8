// Stands in for Titanium.Web.Proxy: reading and writing HTTP/1.x messages on a connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Titanium.Web.Proxy.Models;

namespace Titanium.Web.Proxy.Helpers
{
	internal static class HttpHelper
	{
		static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		/// <summary>Reads one line without its CRLF; null when the connection has ended.</summary>
		public static string ReadLine(Stream stream)
		{
			var bytes = new List<byte>();
			int b;
			while ((b = stream.ReadByte()) != -1 && b != '\n')
				bytes.Add((byte)b);

			if (b == -1 && bytes.Count == 0)
				return null;
			if (bytes.Count > 0 && bytes[bytes.Count - 1] == '\r')
				bytes.RemoveAt(bytes.Count - 1);
			return Latin1.GetString(bytes.ToArray());
		}

		/// <summary>Reads header lines up to the empty line that ends them.</summary>
		public static List<HttpHeader> ReadHeaders(Stream stream)
		{
			var headers = new List<HttpHeader>();
			string line;
			while (!string.IsNullOrEmpty(line = ReadLine(stream)))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
					headers.Add(new HttpHeader(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
			}
			return headers;
		}

		public static string GetHeader(List<HttpHeader> headers, string name)
		{
			return headers.FirstOrDefault(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase))?.Value;
		}

		public static void RemoveHeader(List<HttpHeader> headers, string name)
		{
			headers.RemoveAll(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public static void SetHeader(List<HttpHeader> headers, string name, string value)
		{
			RemoveHeader(headers, name);
			headers.Add(new HttpHeader(name, value));
		}

		/// <summary>
		/// Reads a body framed by chunked transfer encoding or Content-Length; with neither, a response
		/// body runs to the end of the connection (untilClose) and a request has none.
		/// </summary>
		public static byte[] ReadBody(Stream stream, List<HttpHeader> headers, bool untilClose)
		{
			var body = new MemoryStream();
			var transferEncoding = GetHeader(headers, "Transfer-Encoding");
			if (transferEncoding != null && transferEncoding.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				string line;
				while ((line = ReadLine(stream)) != null)
				{
					int extension = line.IndexOf(';');
					int size = Convert.ToInt32((extension >= 0 ? line.Substring(0, extension) : line).Trim(), 16);
					if (size == 0)
					{
						ReadHeaders(stream); // trailers
						break;
					}
					Copy(stream, body, size);
					ReadLine(stream);
				}
			}
			else if (long.TryParse(GetHeader(headers, "Content-Length"), out var length))
				Copy(stream, body, length);
			else if (untilClose)
				stream.CopyTo(body);

			return body.ToArray();
		}

		static void Copy(Stream from, Stream to, long count)
		{
			var buffer = new byte[81920];
			while (count > 0)
			{
				int read = from.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
				if (read <= 0)
					throw new IOException("The connection ended inside a message body.");
				to.Write(buffer, 0, read);
				count -= read;
			}
		}

		public static void WriteMessage(Stream stream, string firstLine, List<HttpHeader> headers, byte[] body)
		{
			var head = new StringBuilder(firstLine).Append("\r\n");
			foreach (var header in headers)
				head.Append(header.Name).Append(": ").Append(header.Value).Append("\r\n");
			head.Append("\r\n");

			var bytes = Latin1.GetBytes(head.ToString());
			stream.Write(bytes, 0, bytes.Length);
			if (body != null && body.Length > 0)
				stream.Write(body, 0, body.Length);
			stream.Flush();
		}

		/// <summary>Undoes a gzip or deflate content encoding; other bodies are returned as they are.</summary>
		public static byte[] Decode(byte[] body, string contentEncoding)
		{
			var encoding = (contentEncoding ?? string.Empty).Trim().ToLowerInvariant();
			if (body.Length == 0 || (encoding != "gzip" && encoding != "deflate"))
				return body;

			// deflate is usually sent with a two-byte zlib header, which DeflateStream does not read
			int offset = encoding == "deflate" && body.Length > 2 && (body[0] & 0x0F) == 8 && ((body[0] << 8) | body[1]) % 31 == 0 ? 2 : 0;
			using (var input = new MemoryStream(body, offset, body.Length - offset))
			using (var decoder = encoding == "gzip" ? (Stream)new GZipStream(input, CompressionMode.Decompress) : new DeflateStream(input, CompressionMode.Decompress))
			using (var output = new MemoryStream())
			{
				decoder.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
