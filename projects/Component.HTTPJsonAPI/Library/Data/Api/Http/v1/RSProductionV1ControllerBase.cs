/*
 * Base class for version-1 Web API controllers. It requires authentication and a role on every
 * derived controller, and keeps the services passed to its constructor in protected fields.
 * EnsureServerIsAlive rejects a request with 503 until the environment reports the framework
 * initialized, and again once it starts shutting down. ExecutePythonExpression wraps a
 * caller-supplied filter in a script that runs over an instances sequence in the given scope.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using Microsoft.Practices.Unity;
using System.Linq;
using System.Web.Http;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataProxy.Helpers;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Net;
using System.Text;



namespace Library.Data.Api.Http.v1
{
    [RSAuthentication]
    [Authorize(Roles = "49b81aac-ae51-4073-83d3-0ef2304c6d6b")]
    public class RSProductionV1ControllerBase : ApiController
    {
        protected ILog _log = null;
        protected IUnityContainer _container = null;
        protected IPythonHost _python = null;
        protected IDataModel _model = null;
        protected ISerializeHelper _serializer = null;
        protected IEnvironment _environment = null;

        /// <summary>
        /// Import lines placed before every script. The clr.ImportExtensions(System.Linq) line is
        /// what lets Where and ToList resolve as LINQ calls on instances.
        /// </summary>
        private string[] defaultImports = new string[] { "import System",
                                              "import clr",  "clr.ImportExtensions(System.Linq)", "from System import *",
                                              "from DataRepositoryShared import *",
                                              "from ALNEVIO.RSProduction.Framework.Data.Model import *"};

        /// <summary>
        /// Constructor to inject modules
        /// </summary>
        /// <param name="container"></param>
        /// <param name="log"></param>
        /// <param name="python"></param>
        /// <param name="model"></param>
        /// <param name="serializer"></param>
        public RSProductionV1ControllerBase(IUnityContainer container, ILog log, IPythonHost python, IDataModel model, ISerializeHelper serializer, IEnvironment environment)
        {
            this._container = container;
            this._log = log;
            this._python = python;
            this._model = model;
            this._serializer = serializer;
            this._environment = environment;
        }

        protected void EnsureServerIsAlive()
        {
            // Either condition alone throws 503 Service Unavailable. Web API turns the
            // HttpResponseException into that response, so the calling action stops here.
            if (!_environment.FrameworkInitialized)
                throw new HttpResponseException(HttpStatusCode.ServiceUnavailable);

            if (_environment.ShuttingDown)
                throw new HttpResponseException(HttpStatusCode.ServiceUnavailable);
        }

        public object ExecutePythonExpression(string expression, IScriptScope scope)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Join("\n", defaultImports));

            // The joined imports end without a newline, so this adds a line break and then a line
            // terminator, which puts the query on its own line.
            sb.AppendLine("\n");
            // For a filter such as "lambda i: i.Id == 5" this builds instances.Where(lambda i:
            // i.Id == 5).ToList(). The scope must already define instances, and ToList makes the
            // result a materialized list rather than a deferred query.
            sb.Append($"instances.Where({expression}).ToList()");

            return _python.ExecuteExpression(sb.ToString(), scope);
        }
    }
}
