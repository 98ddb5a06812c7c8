using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Http;
using Microsoft.Practices.Unity;

using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Data.Model;

using Library.DataProxy.Helpers;
using ALNEVIO.RSProduction.Framework.UI.Model;

using System.Net; //for http status code


using System.Web.Http.Cors;  //for EnableCors attribute
using System.Net.Http;

using Library.DataRepositoryShared;

namespace Library.Data.Api.Http
{
    ///<summary>
    /// Derive REST controllers from this class
    ///</summary>
    [RSAuthentication]
    [Authorize(Roles="49b81aac-ae51-4073-83d3-0ef2304c6d6b")]
    public class RSProductionControllerBase : ApiController
    {

        ///<summary>
        /// Expose the app logger
        ///</summary>
        protected ILog _log;

        ///<summary>
        /// Expose the Inversion of Control container; make it available to 
        /// derived classes
        ///</summary>
        protected IUnityContainer _container;

        ///<summary>
        /// Expose the python interpreter
        ///</summary>
        protected IPythonHost _python;

        ///<summary>
        /// Expose the Data Model which contains all the instances of every type
        ///</summary>
        protected IDataModel _model;

        ///<summary>
        /// Expose the json serializer (not the csv)
        ///</summary>
        protected ISerializeHelper _serializer;

        ///<summary>
        /// Expose the Environment model
        ///</summary>
        protected IEnvironment _environment;

        ///<summary>
        /// Python default imports, i.e. things that are always available to the REST API
        ///</summary>
        private string[] defaultImports = new string[] { "import System", 
                                                         "import clr", 
                                                         "clr.ImportExtensions(System.Linq)", 
                                                         "from System import *",
                                                         "from DataRepositoryShared import *",
                                                         "from ALNEVIO.RSProduction.Framework.Data.Model import *" };

        ///<summary>
        /// Inject the container, log, parser, model, serializer and environment into the Api Base 
        /// Controller.  Note that in order for unity to work it is necessary to have the constructor parameters
        /// be an interface and not concrete types
        ///</summary>
        public RSProductionControllerBase(IUnityContainer container, ILog log, IPythonHost python, IDataModel model,
                                         ISerializeHelper serializer, IEnvironment environment)
        {
            _container = container;
            _log = log;
            _python = python;
            _model = model;
            _serializer = serializer;
            _environment = environment;
        }

        ///<summary>
        /// If the server (system) is not active then respond with ServiceUnavailable
        ///</summary>
        protected void EnsureServerIsAlive()
        {
            if (!_environment.FrameworkInitialized)
                throw new System.Web.Http.HttpResponseException(System.Net.HttpStatusCode.ServiceUnavailable);
            if (_environment.ShuttingDown)
                throw new System.Web.Http.HttpResponseException(System.Net.HttpStatusCode.ServiceUnavailable);
        }

        /// <summary>
        /// Evaluates a filter expression over the instances, with the default imports loaded first
        /// </summary>
        public object ExecutePythonExpression(string expression, IScriptScope scope)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Join("\n", defaultImports));
            sb.AppendLine("\n");
            sb.Append("instances.Where(" + expression + ").ToList()");

            return _python.ExecuteExpression(sb.ToString(), scope);
        }
    }

}
