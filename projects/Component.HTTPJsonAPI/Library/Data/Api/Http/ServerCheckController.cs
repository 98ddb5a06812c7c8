using System.Threading.Tasks;
using System.Web.Http;
using System.Net;
using System.Net.Http;
using System.Web.Http.Cors;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataProxy.Helpers;
using ALNEVIO.RSProduction.Framework.UI.Model;


namespace Library.Data.Api.Http
{
    ///<summary>
    /// Simple controller that responds to a GET request to see if the server is running
    ///</summary>
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    [AllowAnonymous]
    public class ServerCheckController : RSProductionControllerBase
    {

        ///<summary>
        /// Inject the container, parser, and model into the Api Base 
        /// Controller.  Note that unity can only inject into the constructor of the derivd class
        /// so it is necessary to pass the objects along as other parameters.
        ///</summary>
        public ServerCheckController(IUnityContainer container, ILog log, IPythonHost python, IDataModel model,
                                     ISerializeHelper serializer, IEnvironment environment)
            : base(container, log, python, model, serializer, environment)
        {
        }

        ///<summary>
        /// Respond with an OK result if the framework is initialized, otherwise with an InternalServerError result
        ///</summary>
        public Task<HttpResponseMessage> Get()
        {
            HttpResponseMessage response;
            // The flag is read on every call, so this endpoint answers 500 until the framework
            // finishes initializing. Callers polling for readiness should treat 500 as not ready
            // yet.
            if (_environment.FrameworkInitialized)
            {
                response = new HttpResponseMessage(HttpStatusCode.OK);
                response.ReasonPhrase = "Framework initialized";
            }
            else
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                response.ReasonPhrase = "Framework not initialized";
            }

            // The response is already complete here; Task.Run only wraps it to fit the Task return
            // type.
            return Task.Run(() => response);

        }
    }
}
