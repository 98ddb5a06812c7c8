/*
 * Holds process-wide UI state: the current producing unit, page, environment and application type.
 * It is exposed through a lazily created shared Instance and a static Unity container.
 * Configuration lookups and the preferred UI type both read through Environment, passing the
 * current page and producing unit as context. SwitchView hands a navigation object to the
 * messenger resolved from Container on the UI dispatcher, so Container must be assigned before a
 * switch runs.
 */
using System;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework
{
    /// <summary>
    /// Application State Instance for WPF UI Module
    /// </summary>
    public class ApplicationState : IApplicationState, IOperatorToolsApplicationState
    {
        private ApplicationType _appType;
        private object _preferedUIType;
        private bool _preferedUITypeSet;
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance only once, even when it is first
        /// read from several threads at the same time.
        /// </summary>
        private static readonly Lazy<ApplicationState> _instance = new Lazy<ApplicationState>(() => new ApplicationState());

        public static ApplicationState Instance
        {
            get
            {
                // Every access returns the same shared ApplicationState.
                return _instance.Value;
            }
        }

        public ApplicationState()
        {
        }

        public Guid ProducingUnitID
        {
            get
            {
                // ProducingUnit is dynamic, so ID is bound at run time; with no unit set the
                // result is Guid.Empty.
                return ProducingUnit != null ? ProducingUnit.ID : Guid.Empty;
            }
        }

        public IEnvironment Environment { get; set; }

        public static IUnityContainer Container { get; set; }

        /// <summary>
        /// Gets or sets the current Producing Unit
        /// </summary>
        public dynamic ProducingUnit { get; set; }

        /// <summary>
        /// Gets or sets the current page
        /// </summary>
        public dynamic Page { get; set; }

        /// <summary>
        /// Gets the application configuration setting using Settings Providers
        /// </summary>
        public string GetConfigValue(string key)
        {
            // Without an Environment no settings provider is asked, and an empty string is
            // returned.
            if (Environment != null)
            {
                Environment.GetConfigValue(Page, key, ProducingUnit);
                return Environment.GetConfigValue(Page, key, ProducingUnit);
            }
            return "";
        }

        /// <summary>
        /// Switchs a specific view.
        /// </summary>
        public void SwitchView(object obj)
        {
            //a workaround to dispatch nav request in ui thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(()=>
            {
                // BeginInvoke only queues this work, so the message is sent after SwitchView has
                // already returned.
                ApplicationState.Container.Resolve<IMessenger>().Send<object>(obj);
            }));            
        }

        public ApplicationType AppType
        {
            get
            {
                return _appType;
            }
            set
            {
                _appType = value;
            }
        }

        public object PreferedUIType
        {
            get
            {
                // Until the setter runs, the value is recomputed on every read, because this
                // branch never sets the flag.
                if (!_preferedUITypeSet)
                {
                    // Each read in this branch replaces Environment with the current one; if that
                    // is null, the last computed value is returned, which starts as null.
                    Environment = UI.Model.Environment.Current;
                    if (Environment != null)
                    {
                        // Production reads one default item from the model, and every other
                        // application type reads a different one.
                        if (AppType == ApplicationType.Production)
                        {
                            _preferedUIType = Environment.Model.GetItem(Guid.Parse("6acb5a90-9df1-4cc3-9e1e-3cd508c986e5"));
                        }
                        else
                        {
                            _preferedUIType = Environment.Model.GetItem(Guid.Parse("afd97eed-1ea0-4048-bad2-a3e0cc6557dc"));
                        }

                        if (Environment.Terminal != null)
                        {
                            try
                            {
                                // A non-null terminal setting overrides the model default; any
                                // exception from this dynamic lookup is swallowed and the model
                                // default is kept.
                                dynamic terminalPrefer = Environment.Terminal?.Settings?.PreferedUIType;
                                if (terminalPrefer != null)
                                {
                                    _preferedUIType = terminalPrefer;
                                }
                            }
                            catch { }
                        }
                    }
                }
                return _preferedUIType;
            }
            set
            {
                // Once this is set, the getter returns the stored value and stops consulting
                // Environment.
                _preferedUITypeSet = true;
                _preferedUIType = value;
            }
        }
    }
}
