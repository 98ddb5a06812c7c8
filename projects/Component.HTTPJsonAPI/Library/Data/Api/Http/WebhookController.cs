/*
 * Runs a stored webhook script on an HTTP POST. Post reads the JSON body, loads the webhook item
 * by its "webhookId", and calls CreateScope to turn the webhook's declared parameters into script
 * variables. It then evaluates the webhook's code in that scope. A missing webhook becomes an HTTP
 * 404, and any other failure comes back in WebhookResult.Exeption instead of as an HTTP error.
 */
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using DataRepositoryShared;
using Library.DataProxy.Helpers;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;

namespace Library.Data.Api.Http
{
    /// <summary>
    /// Accepts cross-origin calls from any origin, with any header and any method.
    /// </summary>
    [EnableCors("*", "*", "*")]
    public class WebhookController : RSProductionControllerBase
    {
        /// <summary>
        /// Post sets Result when the script runs and Exeption when a non-HTTP exception is caught.
        /// </summary>
        public class WebhookResult
        {
            [System.Runtime.Serialization.DataMember]
            public Exception Exeption { get; internal set; }

            [System.Runtime.Serialization.DataMember]
            public object Result { get; internal set; }
        }

        public WebhookController(IUnityContainer container,
            ILog log,
            IPythonHost python,
            IDataModel model,
            ISerializeHelper serializer,
            ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment)
            : base(container, log, python, model, serializer, environment)
        {

        }

        [HttpPost, ApiProtectorDotNet.ApiProtector(ApiProtectorDotNet.ApiProtectionType.ThrottleServiceCall, 5, 10, 10)]
        public async Task<WebhookResult> Post([FromBody]string parameters)
        {
            // The model lookup and script run are synchronous, so they run on a thread-pool
            // thread.
            return await Task.Run(() =>
            {
                EnsureServerIsAlive();

                var result = new WebhookResult();

                try
                {
                    // The body is itself a JSON string; a missing "webhookId" key throws
                    // KeyNotFoundException, which ends up in Exeption.
                    var json = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(parameters);

                    // Text that is not a GUID throws FormatException, also returned in Exeption.
                    var id = new Guid(json["webhookId"].ToString());

                    dynamic webhook = _model.GetItem(id);

                    if (webhook == null)
                        throw new HttpResponseException(HttpStatusCode.NotFound);

                    var scope = CreateScope(webhook, json);

                    result.Result = _python.ExecuteExpression(webhook.Code.Value, scope);
                }
                catch (HttpResponseException)
                {
                    // Rethrowing keeps the 404 from being swallowed by the general handler below.
                    throw;
                }
                catch (Exception ex)
                {
                    result.Exeption = ex;
                }

                return result;
            });
        }

        IScriptScope CreateScope(dynamic webhook, Dictionary<string, object> jsonValues)
        {
            var scope = _python.CreateEmptyScopeWithEnvironment();

            // A failure on one parameter is logged and leaves that variable unset, while later
            // parameters are still processed.
            foreach (var parameter in webhook.Parameters)
            {
                try
                {
                    object parameterValue = null;

                    // A parameter absent from the JSON is still defined, with the value null.
                    if (jsonValues.ContainsKey(parameter.Name))
                    {
                        parameterValue = jsonValues[parameter.Name];

                        // Only string values with a declared type are converted; numbers and
                        // booleans keep the types JSON.NET gave them.
                        if ((parameterValue != null) && (parameterValue is string) && (parameter.DataType != null))
                        {
                            parameterValue = _serializer.DeserializeObject(parameter.DataType.ID, (string)parameterValue);
                            // When the serializer yields null for an RSDateTime, the raw string is
                            // tried with DateTime.TryParse; if that also fails, the variable stays
                            // null.
                            if ((parameterValue == null) && (parameter.DataType.ID == RSEntityTypes.RSDateTime))
                            {
                                DateTime result;
                                if (DateTime.TryParse((string)jsonValues[parameter.Name], out result))
                                    parameterValue = result;
                            }
                        }
                    }

                    scope.SetVariable(parameter.Name, parameterValue);
                }
                catch (Exception ex)
                {
                    _log.UnhandledException(ex, "CreateScope");
                }
            }

            // Set after the parameters, so a parameter named container or _container is
            // overwritten.
            scope.SetVariable("container", _container);

            scope.SetVariable("_container", _container);

            return scope;
        }
    }
}
