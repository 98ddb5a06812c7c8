using System;

namespace PriroRia.Services
{
    /// <summary>
    /// The server answered a request with a permanent redirect to NewLocationUrl.
    /// </summary>
    public class PermanentRedirectEventArgs : EventArgs
    {
        public PermanentRedirectEventArgs(string newLocationUrl)
        {
            NewLocationUrl = newLocationUrl;
        }

        public string NewLocationUrl { get; }
    }
}
