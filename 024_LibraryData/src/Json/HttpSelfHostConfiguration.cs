using System;
using System.ServiceModel.Channels;
using System.Web.Http.SelfHost.Channels;

namespace Library.Data
{
    /// <summary>
    /// The self-host configuration with the receive and send timeouts that the API service sets:
    /// Mono's System.Web.Http.SelfHost lacks them, so they are handed to the binding here.
    /// Callers in Library.Data.* find this class before the library's.
    /// </summary>
    public class HttpSelfHostConfiguration : System.Web.Http.SelfHost.HttpSelfHostConfiguration
    {
        public HttpSelfHostConfiguration(string baseAddress)
            : base(baseAddress)
        {
        }

        public HttpSelfHostConfiguration(Uri baseAddress)
            : base(baseAddress)
        {
        }

        public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromMinutes(10);

        public TimeSpan SendTimeout { get; set; } = TimeSpan.FromMinutes(1);

        protected override BindingParameterCollection OnConfigureBinding(HttpBinding httpBinding)
        {
            httpBinding.ReceiveTimeout = ReceiveTimeout;
            httpBinding.SendTimeout = SendTimeout;
            return base.OnConfigureBinding(httpBinding);
        }
    }
}
