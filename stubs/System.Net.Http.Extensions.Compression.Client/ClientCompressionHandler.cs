// Stand-in for the Microsoft.AspNet.WebApi.Extensions.Compression client library
// (System.Net.Http.Extensions.Compression.Client / .Core): a message handler that asks for gzip or
// deflate answers and unpacks them, as the butler's JSON data service (part 033) uses it.
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Extensions.Compression.Core.Interfaces;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace System.Net.Http.Extensions.Compression.Core.Interfaces
{
    public interface ICompressor
    {
        /// <summary>The Content-Encoding name, e.g. "gzip".</summary>
        string EncodingType { get; }

        Stream CreateDecompressionStream(Stream compressed);
    }
}

namespace System.Net.Http.Extensions.Compression.Core.Compressors
{
    public class GZipCompressor : ICompressor
    {
        public string EncodingType { get { return "gzip"; } }

        public Stream CreateDecompressionStream(Stream compressed) { return new GZipStream(compressed, CompressionMode.Decompress); }
    }

    public class DeflateCompressor : ICompressor
    {
        public string EncodingType { get { return "deflate"; } }

        public Stream CreateDecompressionStream(Stream compressed) { return new DeflateStream(compressed, CompressionMode.Decompress); }
    }
}

namespace System.Net.Http.Extensions.Compression.Client
{
    /// <summary>
    /// Adds the compressors' encodings to Accept-Encoding and replaces an answer's content that
    /// comes in one of them by its unpacked form.
    /// </summary>
    public class ClientCompressionHandler : DelegatingHandler
    {
        private readonly ICompressor[] _compressors;

        public ClientCompressionHandler(HttpMessageHandler innerHandler, params ICompressor[] compressors) : base(innerHandler)
        {
            _compressors = compressors;
        }

        /// <summary>
        /// Only answers are unpacked here, and request bodies go out as they are, whereas the
        /// library's client handler can also compress outgoing content.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            foreach (var c in _compressors)
            {
                request.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue(c.EncodingType));
            }
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var encoding = response.Content?.Headers.ContentEncoding.FirstOrDefault();
            var compressor = _compressors.FirstOrDefault(c => string.Equals(c.EncodingType, encoding, StringComparison.OrdinalIgnoreCase));
            if (compressor != null)
            {
                var unpacked = new MemoryStream();
                using (var source = compressor.CreateDecompressionStream(await response.Content.ReadAsStreamAsync().ConfigureAwait(false)))
                {
                    await source.CopyToAsync(unpacked).ConfigureAwait(false);
                }
                unpacked.Position = 0;
                var content = new StreamContent(unpacked);
                foreach (var header in response.Content.Headers.Where(h => h.Key != "Content-Encoding" && h.Key != "Content-Length"))
                {
                    content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                response.Content = content;
            }
            return response;
        }
    }
}
