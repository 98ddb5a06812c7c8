// Stands in for Microsoft.AspNet.WebApi.Cors: EnableCors turns CORS on for a configuration; the
// EnableCors attribute names the origins, headers and methods a controller allows.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Cors;
using System.Web.Http.Filters;

namespace System.Web.Http.Cors
{
    /// <summary>Lists ("*" or comma separated) what cross-origin callers may use.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class EnableCorsAttribute : ActionFilterAttribute
    {
        internal const string EnabledKey = "MS_CorsEnabled";

        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            Origins = origins;
            Headers = headers;
            Methods = methods;
        }

        public string Origins { get; }
        public string Headers { get; }
        public string Methods { get; }

        internal bool AllowsOrigin(string origin)
        {
            return Origins == "*" || Origins.Split(',').Any(o => o.Trim().Equals(origin, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The Access-Control-Allow-Origin value for a request, or null when not allowed.</summary>
        internal string AllowedOrigin(HttpRequestMessage request, HttpConfiguration configuration)
        {
            if (configuration == null || !configuration.Properties.ContainsKey(EnabledKey)) return null;
            if (!request.Headers.TryGetValues("Origin", out var origins)) return null;
            var origin = origins.First();
            return AllowsOrigin(origin) ? (Origins == "*" ? "*" : origin) : null;
        }

        /// <summary>
        /// Unlike the library, which sets CORS headers in its message handler, this stub adds
        /// Access-Control-Allow-Origin as an action filter, so the header appears only on answers
        /// of actions that ran.
        /// </summary>
        public override void OnActionExecuted(HttpActionExecutedContext context)
        {
            var allowed = AllowedOrigin(context.Request, context.ActionContext.ControllerContext.Configuration);
            if (allowed != null && context.Response != null)
                context.Response.Headers.Add("Access-Control-Allow-Origin", allowed);
        }
    }

    /// <summary>Answers preflight (OPTIONS) requests for controllers that carry EnableCors.</summary>
    internal class CorsPreflightHandler : DelegatingHandler
    {
        readonly HttpConfiguration _configuration;

        public CorsPreflightHandler(HttpConfiguration configuration)
        {
            _configuration = configuration;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Method != HttpMethod.Options || !request.Headers.Contains("Origin") || !request.Headers.Contains("Access-Control-Request-Method"))
                return base.SendAsync(request, cancellationToken);
            var routeData = _configuration.Routes.GetRouteData(request);
            HttpControllerDescriptor controller = null;
            if (routeData != null)
            {
                request.SetRouteData(routeData);
                try { controller = _configuration.Services.GetHttpControllerSelector().SelectController(request); }
                catch (HttpResponseException) { }
            }
            var attribute = controller?.GetCustomAttributes<EnableCorsAttribute>().FirstOrDefault();
            var allowed = attribute?.AllowedOrigin(request, _configuration);
            // A refused preflight falls through to the rest of the pipeline here, where the
            // library answers it with 400 Bad Request.
            if (allowed == null)
                return base.SendAsync(request, cancellationToken);
            var response = request.CreateResponse(HttpStatusCode.OK);
            response.Headers.Add("Access-Control-Allow-Origin", allowed);
            // Requested methods and headers are not checked against the lists, unlike the library,
            // which refuses a preflight asking for one that is not allowed.
            response.Headers.Add("Access-Control-Allow-Methods", attribute.Methods == "*" ? request.Headers.GetValues("Access-Control-Request-Method").First() : attribute.Methods);
            if (request.Headers.TryGetValues("Access-Control-Request-Headers", out var headers))
                response.Headers.Add("Access-Control-Allow-Headers", attribute.Headers == "*" ? string.Join(",", headers) : attribute.Headers);
            return Task.FromResult(response);
        }
    }
}

namespace System.Web.Http
{
    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration)
        {
            httpConfiguration.Properties[EnableCorsAttribute.EnabledKey] = true;
            httpConfiguration.MessageHandlers.Add(new CorsPreflightHandler(httpConfiguration));
        }
    }
}
