// Stand-in for CefSharp.Wpf's ChromiumWebBrowser: a plain WPF control that keeps the page it is given
// and reports its loading state; no web engine renders here.
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser, IBrowser, IBrowserHost
    {
        private readonly RequestContext requestContext = new RequestContext();
        private readonly List<string> pendingScripts = new List<string>();

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public string Address { get; private set; }
        public string Html { get; private set; }
        public bool IsLoading { get; private set; }
        /// <summary>Without an engine there is nothing to create: the browser counts as created at once.</summary>
        public bool IsBrowserInitialized { get { return true; } }
        public event System.Windows.DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        public IBrowser GetBrowser() { return this; }

        /// <summary>Releases the page: its address, content and queued scripts.</summary>
        public void Dispose()
        {
            Address = null;
            Html = null;
            pendingScripts.Clear();
        }
        IBrowserHost IBrowser.GetHost() { return this; }
        IRequestContext IBrowserHost.RequestContext { get { return requestContext; } }

        public void LoadHtml(string html, string url, Encoding encoding)
        {
            Address = url;
            Html = html;
            SetLoading(true);
            SetLoading(false);
        }

        /// <summary>Queues the script for the page; without an engine it is never run.</summary>
        public void ExecuteScriptAsyncWhenPageLoaded(string script, bool oneTime)
        {
            lock (pendingScripts) pendingScripts.Add(script);
        }

        private void SetLoading(bool isLoading)
        {
            IsLoading = isLoading;
            var handler = LoadingStateChanged;
            if (handler != null) handler(this, new LoadingStateChangedEventArgs(this, false, false, isLoading));
        }
    }
}
