/*
 * Builds the WCF bindings and endpoint addresses for the sync client by handing off to the library
 * ServiceHelper, imported as Helper. The plain binding is finished here with the caller's timeout,
 * while the HTTPS binding and the endpoint come straight from the library.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Helper = Library.Syncronization.WCF.WCFClient.ServiceHelper;

namespace SyncClientWCF
{
    /// <summary>
    /// Bindings and endpoints of the sync client: the WCF client's (part 031) bindings with the
    /// timeout the caller gives.
    /// </summary>
    public static class ServiceHelper
    {
        public static CustomBinding CreateDefaultBinding(int timeOutInMilliSeconds)
        {
            var result = Helper.CreateDefaultBinding();
            // For example, 30000 gives a TimeSpan of 30 seconds, which is used for the open,
            // receive, send and close timeouts alike.
            TimeSpan timeOut = TimeSpan.FromMilliseconds(timeOutInMilliSeconds);
            result.OpenTimeout = timeOut;
            result.ReceiveTimeout = timeOut;
            result.SendTimeout = timeOut;
            result.CloseTimeout = timeOut;
            return result;
        }

        public static CustomBinding CreateDefaultHttpsBinding(int timeOutInMilliSeconds)
        {
            // The timeout is only passed through here, so how it is applied to the HTTPS binding
            // is up to the library helper.
            return Helper.CreateDefaultHttpsBinding(timeOutInMilliSeconds);
        }

        public static EndpointAddress CreateEndpoint(string url)
        {
            return Helper.CreateEndpoint(url);
        }
    }
}
