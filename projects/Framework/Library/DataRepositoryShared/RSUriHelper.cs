using System;
using System.Linq;
using DataRepositoryShared.Syncronization;

namespace Library.DataRepositoryShared
{
    /// <summary>
    /// Addresses on the server the client is connected to.
    /// </summary>
    public static class RSUriHelper
    {
        /// <summary>
        /// The HTTP API's webhook address of the store's installation on its first known hub, as the
        /// time series service posts to it; null while no hub is known.
        /// </summary>
        public static Uri GetRSWebHookUri(IDataStore store)
        {
            var hub = store.CurrentSettings?.KnownHubs.FirstOrDefault();
            if (hub == null)
            {
                return null;
            }
            return new Uri(new Uri(String.Format("http://{0}/{1}/", hub.URL, store.InstallationID)), "api/webhook/");
        }

        /// <summary>
        /// The installer of the server's current client on the store's installation's first known
        /// hub (the HTTP API's download route), as the client's update fetches it; null while no hub
        /// is known.
        /// </summary>
        public static Uri GetClientDownloadUri(IDataStore store)
        {
            var hub = store.CurrentSettings?.KnownHubs.FirstOrDefault();
            if (hub == null)
            {
                return null;
            }
            return new Uri(new Uri(String.Format("http://{0}/{1}/", hub.URL, store.InstallationID)), "data/download/currentclient.msi");
        }
    }
}
