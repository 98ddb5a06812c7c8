/*
 * Answers an anonymous, CORS-open GET on api/v1/ServerCheck with the framework's initialization
 * state: 200 with reason "Framework initialized" once the environment reports it, otherwise 500.
 * It does not call the base EnsureServerIsAlive, so it responds even before initialization.
 */
using System.Web.Http;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Net.Http;
using System.Threading.Tasks;
using Library.DataProxy.Helpers;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Net;

namespace Library.Data.Api.Http.v1
{
	[System.Web.Http.Cors.EnableCors("*", "*", "*")]
    [AllowAnonymous]
    [RoutePrefix("api/v1/ServerCheck")]
    public class ServerCheckV1Controller : RSProductionV1ControllerBase
	{
        public ServerCheckV1Controller(IUnityContainer container, ILog log, IPythonHost python, IDataModel model, ISerializeHelper serializer, IEnvironment environment) : base(container, log, python, model, serializer, environment)
        {
        }

        [HttpGet, Route("")]
        public Task<HttpResponseMessage> Get()
        {
            HttpResponseMessage response;
            // Only initialization is checked, so a server that is shutting down still reports 200
            // here.
            if(_environment.FrameworkInitialized)
            {
                response = new HttpResponseMessage(HttpStatusCode.OK);
                response.ReasonPhrase = "Framework initialized";
            }
            else
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                response.ReasonPhrase = "Framework not initialized";
            }

            // The response is already complete. Task.Run only wraps it to fit the Task return
            // type.
            return Task.Run(() =>
            {
                return response;
            });
        }

    }
}
