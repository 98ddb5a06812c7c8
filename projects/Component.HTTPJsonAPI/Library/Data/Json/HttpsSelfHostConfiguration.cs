/*
 * Makes the Web API self-host serve over HTTPS. When the host builds its HTTP binding, the
 * override turns on transport security with no client or proxy credentials, then lets the base
 * class finish the binding.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Web.Http.SelfHost;
using System.Web.Http.SelfHost.Channels;

namespace Library.Data.Json
{
    public class HttpsSelfHostConfiguration : HttpSelfHostConfiguration
    {
        public HttpsSelfHostConfiguration(string baseAddress)
            : base(baseAddress)
        {
        }

        public HttpsSelfHostConfiguration(System.Uri baseAddress)
            : base(baseAddress)
        {
        }

        protected override BindingParameterCollection OnConfigureBinding(HttpBinding httpBinding)
        {
            httpBinding.Security.Mode = HttpBindingSecurityMode.Transport;
            // With None, clients are not asked for any credentials; only the channel itself is
            // secured.
            httpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            httpBinding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            return base.OnConfigureBinding(httpBinding);
        }
    }
}
