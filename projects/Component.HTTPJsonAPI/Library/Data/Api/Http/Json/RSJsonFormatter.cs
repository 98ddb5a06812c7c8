/*
 * Writes API results as JSON text for application/json responses and hands request bodies to
 * controllers as raw strings. The formatter reads only string parameters and writes only proxy
 * items, sequences of them and webhook results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.Data.Json.Json;

namespace Library.Data.Api.Http.Json
{
    public class RSJsonFormatter : MediaTypeFormatter
    {
        private RestJsonSerializer _serializer;
        public RSJsonFormatter ()
            : base()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/json"));
            _serializer = new RestJsonSerializer();
        }

        public override Task WriteToStreamAsync(
            Type type, object value, System.IO.Stream writeStream,
            HttpContent content, TransportContext transportContext)
        {

            // A null result produces an empty body.
            if (value == null)
                return Task.FromResult<object>(null);

            return Task.Run(async () =>
            {
                // Disposing the writer flushes it and leaves the response stream open.
                using (StreamWriter writer = new StreamWriter(writeStream, new UTF8Encoding(false), 1024, true))
                {
                    string json = _serializer.Serialize(value);
                    await writer.WriteAsync(json);
                }
            });
        }
        
        /// <summary>
        /// The body is returned unparsed for the controller to deserialize; disposing the reader
        /// also disposes the request stream.
        /// </summary>
        public override Task<object> ReadFromStreamAsync(Type type, System.IO.Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            return Task.Run<object>(() =>
            {
                using (StreamReader reader = new StreamReader(readStream))
                {
                    return reader.ReadToEnd();
                }
            });
        }

        public override bool CanReadType(Type type)
        {
            return type.Equals(typeof(string));
        }

        public override bool CanWriteType(Type type)
        {
            // Types must match exactly, so an action whose declared return type is
            // List<IRSProxyItem> is not handled here.
            return (type.Equals(typeof(IRSProxyItem)) || type.Equals(typeof(IEnumerable<>).MakeGenericType(typeof(IRSProxyItem)))
                || type.Equals(typeof(WebhookController.WebhookResult)));
        }
    }
}
