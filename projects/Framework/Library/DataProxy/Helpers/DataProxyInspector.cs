/*
 * Adds a bearer Authorization header, built from Environment.Current.CurrentUserID, to outgoing
 * WCF client messages. Once AddInspectorEndpointBehaviour is added to an endpoint's behaviors, WCF
 * calls ApplyClientBehavior, which registers a MessageInspector on the client runtime. WCF then
 * runs BeforeSendRequest for each request. An Authorization header already on the message is left
 * as it is, and no header is added while Environment.Current is null.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;

namespace Library.DataProxy.Helpers
{
    public class MessageInspector : IClientMessageInspector
    {
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            
        }

        /// <summary>
        /// WCF carries HTTP headers in the message property named "httpRequest", so the header is
        /// written there: into the existing property if there is one, otherwise into a new property
        /// added to the message.
        /// </summary>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            if (request.Properties.TryGetValue("httpRequest", out object property))
            {
                HttpRequestMessageProperty httpMessageProperty = property as HttpRequestMessageProperty;

                // Only an empty or missing header is filled in, so a header the caller set
                // explicitly takes precedence.
                if (string.IsNullOrEmpty(httpMessageProperty.Headers["Authorization"]) && Environment.Current != null)
                {
                    httpMessageProperty.Headers["Authorization"] = "Bearer " + Environment.Current.CurrentUserID;
                }
            }
            else
            {
                if (Environment.Current != null)
                {
                    HttpRequestMessageProperty httpProperty = new HttpRequestMessageProperty();
                    httpProperty.Headers.Add("Authorization", "Bearer " + Environment.Current.CurrentUserID);
                    request.Properties.Add("httpRequest", httpProperty);
                }
            }


            // The returned correlation state is passed back to AfterReceiveReply, which does
            // nothing with it.
            return null;
        }
    }


    public class AddInspectorEndpointBehaviour : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
            // Each endpoint this behaviour is applied to gets its own inspector instance.
            clientRuntime.MessageInspectors.Add(new MessageInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
