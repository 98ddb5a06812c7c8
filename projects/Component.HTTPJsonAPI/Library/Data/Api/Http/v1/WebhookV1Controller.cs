/*
 * Runs a stored webhook's script over HTTP POST. The webhook is looked up by a GUID taken from the
 * route or from the JSON body. Its declared parameters are filled from the JSON values into a
 * fresh script scope, and its code is evaluated by the Python host on a thread-pool task. A
 * missing webhook becomes a 404 response. Errors raised during parsing, lookup or script execution
 * are returned inside the result object instead.
 */
#region References

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;
using ApiProtectorDotNet;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.DataProxy.Helpers;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using DataRepositoryShared;

#endregion
namespace Library.Data.Api.Http.v1
{
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    [RoutePrefix("api/v1/Webhook")]
    public class WebhookV1Controller : RSProductionV1ControllerBase
    {
        #region Constructors

        public WebhookV1Controller(IUnityContainer container, ILog log, IPythonHost python, IDataModel model, ISerializeHelper serializer, IEnvironment environment)
            : base(container, log, python, model, serializer, environment)
        {

        }

        #endregion
        private async Task<WebhookResult> ProcessWebhookAsync(string webhookId, string parameters)
        {
            return await Task.Run(() =>
            {
                EnsureServerIsAlive();

                WebhookResult result = new WebhookResult();

                try
                {
                    var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(parameters);

                    // A route ID takes precedence; otherwise the body must hold a "webhookId" key,
                    // and if it is absent the lookup error ends up in result.Exception.
                    Guid id;
                    if (webhookId != null)
                        id = new Guid(webhookId);
                    else
                        id = Guid.Parse(values["webhookId"].ToString());

                    // Lookup webhook from its ID (Guid):
                    dynamic webhook = _model.GetItem(id);

                    if (webhook == null)
                    {
                        var message = new HttpResponseMessage(HttpStatusCode.NotFound)
                        {
                            Content =
                                new StringContent(string.Format("Webhook with ID {0} not found.", id)),
                            ReasonPhrase = "Webhook Not Found",
                        };
                        throw new HttpResponseException(message);
                    }

                    dynamic scope = CreateScope(webhook, values);

                    result.Result = _python.ExecuteExpression(webhook.Value.Code, scope);
                }
                catch (HttpResponseException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // The request still completes normally, so callers must check Exception;
                    // Result stays null because the failing call never assigned it.
                    result.Exception = ex;
                }
                return result;
            });
        }

        [Route("")]
        [HttpPost]
        [ApiProtector(ApiProtectionType.ByIpAddress, 5, 10, 10, null)]
        public async Task<WebhookResult> Post
        (
            [FromBody] string parameters
        )
        {
            return await ProcessWebhookAsync(null, parameters);
        }

        /// <summary>
        /// An ID in the URL wins over any webhookId in the body.
        /// </summary>
        [Route("{webhookId}")]
        [HttpPost]
        [ApiProtector(ApiProtectionType.ByIpAddress, 5, 10, 10, null)]
        public async Task<WebhookResult> PostFromUri
        (
            [FromUri] string webhookId,
            [FromBody] string parameters
        )
        {
            return await ProcessWebhookAsync(webhookId, parameters);
        }

        /// <summary>
        /// On success only Result is filled; on a caught failure only Exception is.
        /// </summary>
        public class WebhookResult
        {
            [DataMember]
            public Exception Exception { get; internal set; }

            [DataMember]
            public object Result { get; internal set; }
        }

        /// <summary>
        /// Every declared parameter of the webhook becomes a scope variable, and any parameter
        /// absent from the JSON is set to null.
        /// </summary>
        private IScriptScope CreateScope(dynamic webhook, Dictionary<string, object> jsonValues)
        {
            var scope = _python.CreateEmptyScopeWithEnvironment();

            foreach (dynamic p in webhook.Parameters)
            {
                try
                {
                    object value = null;
                    if (jsonValues.ContainsKey(p.Name))
                    {
                        value = jsonValues[p.Name];
                        // Only string values with a declared data type are converted by type ID;
                        // anything else, such as a number Json.NET already parsed, is passed
                        // through unchanged.
                        if (value != null && value is string && p.DataType != null)
                        {
                            value = _serializer.DeserializeObject(p.DataType.ID, (string)value);

                            // For date-time parameters a null from the serializer falls back to
                            // DateTime.TryParse on the original string, and the value stays null
                            // if that parse also fails.
                            if (value == null && p.DataType.ID == RSEntityTypes.RSDateTime)
                            {
                                DateTime aux;
                                if (DateTime.TryParse((string)jsonValues[p.Name], out aux))
                                    value = aux;
                            }
                        }
                    }
                    scope.SetVariable(p.Name, value);
                }
                catch (Exception ex)
                {
                    // A failure on one parameter is logged and leaves that variable unset, while
                    // the loop continues with the rest.
                    _log.UnhandledException(ex, "CreateScope");
                }
            }
            // Set after the parameters, so these two names replace any parameter called container
            // or _container.
            scope.SetVariable("container", _container);
            scope.SetVariable("_container", _container);
            return scope;
        }
    }
}
