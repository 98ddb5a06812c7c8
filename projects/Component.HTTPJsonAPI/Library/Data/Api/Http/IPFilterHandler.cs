/*
 * Message handler that forwards a request to the inner handler only when AllowIP accepts the
 * caller's address against the configured white and black lists; otherwise it answers 401 itself.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Library.Data.Api.Http
{
    ///<summary>
    /// IP address filter; rejects requests whose address is not allowed
    ///</summary>
    public class IPFilterHandler : DelegatingHandler
    {

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.AllowIP())
            {
                return base.SendAsync(request, cancellationToken);
            }
            // Rejected requests never reach the inner handlers or the controllers.
            return Task.Run(() => request.CreateErrorResponse(HttpStatusCode.Unauthorized, "Not authorized to view/access this resource"));
        }
    }
}
