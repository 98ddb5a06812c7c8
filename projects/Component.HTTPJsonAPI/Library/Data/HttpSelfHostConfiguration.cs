/*
 * Adds per-endpoint receive and send timeouts and keeps response streams open in a self-hosted Web
 * API. The constructor installs KeepOpenHandler, and the binding hook copies both timeout
 * properties onto the HTTP binding. Each response body passes from the pipeline through the
 * handler into KeepOpenContent, which copies the original body into a KeepOpenStream wrapping the
 * transport stream. Disposing the wrapper only flushes, so the transport stream is not closed by
 * it. The timeouts must be set before the binding is configured.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.SelfHost.Channels;

namespace Library.Data
{
    /// <summary>
    /// The self-host configuration with the receive and send timeouts that the API service sets:
    /// Mono's System.Web.Http.SelfHost lacks them, so they are handed to the binding here.
    /// Callers in Library.Data.* find this class before the library's. Mono's HTTP channel also
    /// reads the answer's length from the stream after the formatters have closed it, so answers
    /// are written through a stream that stays open.
    /// </summary>
    public class HttpSelfHostConfiguration : System.Web.Http.SelfHost.HttpSelfHostConfiguration
    {
        public HttpSelfHostConfiguration(string baseAddress)
            : this(new Uri(baseAddress))
        {
        }

        public HttpSelfHostConfiguration(Uri baseAddress)
            : base(baseAddress)
        {
            // Added in the constructor so every response from this configuration passes through
            // the wrapper.
            MessageHandlers.Add(new KeepOpenHandler());
        }

        /// <summary>
        /// The defaults of ten minutes for receive and one minute for send apply unless changed
        /// before the binding is configured.
        /// </summary>
        public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromMinutes(10);

        public TimeSpan SendTimeout { get; set; } = TimeSpan.FromMinutes(1);

        protected override BindingParameterCollection OnConfigureBinding(HttpBinding httpBinding)
        {
            httpBinding.ReceiveTimeout = ReceiveTimeout;
            httpBinding.SendTimeout = SendTimeout;
            // The timeouts are set before the base call, so the binding parameters are built from
            // a binding that already carries them.
            return base.OnConfigureBinding(httpBinding);
        }
    }

    class KeepOpenHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            // A response with no body is returned unchanged.
            if (response.Content != null)
                response.Content = new KeepOpenContent(response.Content);
            return response;
        }
    }

    class KeepOpenContent : HttpContent
    {
        readonly HttpContent inner;

        public KeepOpenContent(HttpContent inner)
        {
            this.inner = inner;
            // The headers are copied without validation so the wrapper keeps the original content
            // type and other headers.
            foreach (var header in inner.Headers)
                Headers.TryAddWithoutValidation(header.Key, header.Value);
        }

        protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            return inner.CopyToAsync(new KeepOpenStream(stream));
        }

        protected override bool TryComputeLength(out long length)
        {
            length = 0;
            // Returning false means the wrapper does not report a length of its own.
            return false;
        }
    }

    class KeepOpenStream : Stream
    {
        readonly Stream inner;
        public KeepOpenStream(Stream inner) { this.inner = inner; }
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => inner.Length;
        public override long Position { get => inner.Position; set => throw new NotSupportedException(); }
        public override void Flush() => inner.Flush();
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);
        /// <summary>
        /// Only flushes, so disposing the wrapper leaves the transport stream open.
        /// </summary>
        protected override void Dispose(bool disposing) => inner.Flush();
    }
}
