/*
 * A WPF user control hosts a CefSharp browser with a busy indicator and applies proxy settings
 * from the local data store to the browser's request context. Loading-state changes are mirrored
 * into the busy indicator on the dispatcher thread. The Loaded handler waits until the browser is
 * initialized, compares the store's proxy settings with the last successfully applied values, and
 * sets the "proxy" preference on the CEF UI thread only when they differ. Those last-applied
 * values are static, so all instances share them.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using ALNEVIO.RSProduction.Framework.UI.Data;
    using ALNEVIO.RSProduction.Framework.UI.Model;

    using Microsoft.Practices.Unity;

    using CefSharp;
    using CefSharp.Wpf;
    using Telerik.Windows.Controls;
    using ALNEVIO.RSProduction.Framework.UI.View;

    /// <summary>
    /// Interaction logic for ExternalPageView.xaml
    /// </summary>
    public partial class ExternalPageView : UserControl, IExternalPageView
    {
        /// <summary>
        /// Holds the last loading state shown, so the dispatcher is called only when the state
        /// actually flips.
        /// </summary>
        private bool loadingState = false;
        /// <summary>
        /// Keeps the initialization handler from being attached more than once when Loaded fires
        /// repeatedly before the browser is ready.
        /// </summary>
        private bool waitingForBrowser = false;

        private static bool _currentProxyState = false;
        private static string _currentProxyAddress = "";

        public ExternalPageView()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (System.Exception)
            {

            }

        }

        /// <summary>
        /// Explicit IView implementation that forwards to the control's own DataContext.
        /// </summary>
        object IView.DataContext
		{
			get
			{
				return this.DataContext;
			}
			set
			{
				this.DataContext = value;
			}
		}

        private void webBrowser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading != loadingState )
            {
                loadingState = e.IsLoading;

                // The busy indicator is a WPF control, so the update goes through its Dispatcher.
                Dispatcher.Invoke(new System.Action(() =>
                {
                    busyIndicator.IsBusy = e.IsLoading;

                }));
            }

        }

        private void webBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            if (!webBrowser.IsBrowserInitialized)
            {
                if (!waitingForBrowser)
                {
                    waitingForBrowser = true;
                    // Re-enters this handler with null arguments once initialization completes, so
                    // the proxy logic below runs then.
                    webBrowser.IsBrowserInitializedChanged += (s, a) => { if (webBrowser.IsBrowserInitialized) webBrowser_Loaded(s, null); };
                }
                return;
            }

            var ds = Environment.Current.Container.Resolve<ILocalDataStore>();

            // While the proxy is off both in the store and as last applied, the address is kept in
            // sync, so editing the address alone does not trigger a change. For example, a stored
            // "" against "host:8080" is updated without any change being detected.
            if (!((dynamic)ds).WebProxyEnabled && !_currentProxyState)
            {
                _currentProxyAddress = ((dynamic)ds).WebProxyAddress + ":" + ((dynamic)ds).WebProxyPort.ToString();
            }

            if (((dynamic)ds).WebProxyEnabled != _currentProxyState || 
                ((dynamic)ds).WebProxyAddress + ":" + ((dynamic)ds).WebProxyPort.ToString() != _currentProxyAddress)
            {


                // The request context preference is set inside a task on CEF's UI thread.
                Cef.UIThreadTaskFactory.StartNew(delegate
                {
                    var rc = webBrowser.GetBrowser().GetHost().RequestContext;
                    var v = new Dictionary<string, object>();
                    var cmd = "";

                    bool setReult;

                    if (((dynamic)ds).WebProxyEnabled)
                    {
                        v["mode"] = "fixed_servers";
                        v["server"] = ((dynamic)ds).WebProxyAddress + ":" + ((dynamic)ds).WebProxyPort.ToString();
                        setReult = rc.SetPreference("proxy", v, out cmd);
                    }
                    else
                    {
                        setReult = rc.SetPreference("proxy", v, out cmd);
                    }

                    // The static state is updated only on success, so after a failure the same
                    // change is tried again on the next load.
                    if (setReult)
                    {
                        _currentProxyState = (bool)((dynamic)ds).WebProxyEnabled;
                        _currentProxyAddress = ((dynamic)ds).WebProxyAddress + ":" + ((dynamic)ds).WebProxyPort.ToString();
                    }
                    else
                    {
                        Environment.Current.Log.Error("WEB BROWSER ERROR: " + cmd, "webBrowser_Loaded");
                    }
                });
            }
        }
    }
}
