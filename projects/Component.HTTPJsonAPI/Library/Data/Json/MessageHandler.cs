/*
 * Intercepts each incoming request in the Web API pipeline. It reads the body as bytes and builds
 * a correlation id from ticks plus thread id. It passes these, with the method and URI, to a
 * subclass hook, then forwards the request.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Library.Data.Json
{
    public abstract class MessageHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // correlation
            var corrId = string.Format("{0}{1}", DateTime.Now.Ticks, Thread.CurrentThread.ManagedThreadId);
            var requestInfo = string.Format("{0} {1}", request.Method, request.RequestUri);
            var requestMessage = await request.Content.ReadAsByteArrayAsync();

            // This is awaited before forwarding, so any time the hook takes is added to every
            // request.
            await IncommingMessageAsync(corrId, requestInfo, requestMessage);

            return await base.SendAsync(request, cancellationToken);
        }

        protected abstract Task IncommingMessageAsync(string correlationId, string requestInfo, byte[] message);
    }
}
