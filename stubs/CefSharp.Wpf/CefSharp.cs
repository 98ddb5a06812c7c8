// Stand-in for CefSharp (namespace CefSharp): the browser contracts and helpers that the client calls.
// No Chromium engine runs here: pages are kept as given, scripts are queued and never executed.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        private static readonly TaskFactory uiThreadTaskFactory = new TaskFactory(TaskScheduler.Default);

        /// <summary>Runs work on the browser's UI thread; here a plain task factory.</summary>
        public static TaskFactory UIThreadTaskFactory { get { return uiThreadTaskFactory; } }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool canGoBack, bool canGoForward, bool isLoading)
        {
            Browser = browser;
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; private set; }
        public bool CanGoBack { get; private set; }
        public bool CanGoForward { get; private set; }
        public bool IsLoading { get; private set; }
    }

    public interface IRequestContext
    {
        bool SetPreference(string name, object value, out string error);
    }

    public interface IBrowserHost
    {
        IRequestContext RequestContext { get; }
    }

    public interface IBrowser
    {
        IBrowserHost GetHost();
    }

    public interface IWebBrowser
    {
        event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        IBrowser GetBrowser();
        void LoadHtml(string html, string url, Encoding encoding);
        void ExecuteScriptAsyncWhenPageLoaded(string script, bool oneTime);
    }

    public static class WebBrowserExtensions
    {
        public static void LoadHtml(this IWebBrowser browser, string html, string url, Encoding encoding, bool oneTimeUse)
        {
            browser.LoadHtml(html, url, encoding);
        }
    }

    /// <summary>Keeps the preferences that are set, keyed by name.</summary>
    public class RequestContext : IRequestContext
    {
        private readonly Dictionary<string, object> preferences = new Dictionary<string, object>();

        public bool SetPreference(string name, object value, out string error)
        {
            if (string.IsNullOrEmpty(name))
            {
                error = "A preference needs a name.";
                return false;
            }
            preferences[name] = value;
            error = "";
            return true;
        }
    }
}
