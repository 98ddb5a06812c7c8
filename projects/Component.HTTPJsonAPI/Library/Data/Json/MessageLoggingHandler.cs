/*
 * Writes each incoming request to the injected log under the HttpAPI category: correlation id,
 * method and URI, then the body decoded as UTF-8 text.
 */
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace Library.Data.Json
{
    public class MessageLoggingHandler : MessageHandler
    {
        private ILog log;

        public MessageLoggingHandler(ILog log)
        {
            this.log = log;
        }

        protected override async Task IncommingMessageAsync(string correlationId, string requestInfo, byte[] message)
        {
            await Task.Run(() => LogInformation(correlationId + " - Request: " + requestInfo + "\r\n" + System.Text.Encoding.UTF8.GetString(message)));
        }

        private void LogInformation(string message)
        {
            // A null log makes logging a no-op instead of throwing.
            if (log != null)
                log.Information(message, "HttpAPI");
        }
    }
}
