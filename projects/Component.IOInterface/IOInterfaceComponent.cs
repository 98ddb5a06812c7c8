/*
 * Runs as a host component that, on initialization, starts a background thread polling every five
 * seconds for the host's server client. Once that client and its Unity container exist, it
 * resolves environment, log, event and dispatcher services plus the data model, builds a client
 * runner, and then starts the runner's search for the IO interface.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Library.Data;
using Microsoft.Practices.Unity;
using Module.IOInterface.Code;

namespace Component.IOInterface
{
    public class IOInterfaceComponent : IComponent
    {
        #region Private Fields

        /// <summary>
        /// Stays null until the polling loop builds it; a non-null value ends that loop.
        /// </summary>
        private IOInterfaceClientRunner CurrentClientRunner = null;
        private Thread InitializeThread = null;
        private Thread ClientRunner = null;
        private ISystemManager _system;
        #endregion
        #region IComponent Interface

        public Guid ComponentId
        {
            // A fixed value, so every instance and clone reports the same ID.
            get { return new Guid("e7331c72-2250-4236-b952-18a2bef5b280"); }
        }

        public string ComponentCaption
        {
            get { return "IOInterface component"; }
        }

        public string ComponentDescription
        {
            get { return "IOInterface runner component"; }
        }

        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            //this component is using the default
            return new List<ComponentSetting>();
        }

        /// <summary>
        /// Returns at once; _system is assigned before Start so the new thread sees it, and
        /// IsBackground keeps it from holding the process open.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long InstallationID)
        {
            InitializeThread = new Thread(new ThreadStart(WaitForServerStart));
            InitializeThread.IsBackground = true;
            _system = system;
            InitializeThread.Start();
        }

        public void WaitForServerStart()
        {
            while (CurrentClientRunner == null)
            {
                // Sleeps before each attempt, so the runner exists no sooner than five seconds
                // after initialization.
                Thread.Sleep(5000);
                // Any exception, including a missing member on the dynamic client, is ignored and
                // the attempt is repeated on the next pass.
                try
                {
                    dynamic serverClient = _system.ServerClient;

                    if (serverClient != null && serverClient.Container != null)
                    {
                        //let's create and store IOInterfaceClientRunner
                        IUnityContainer container = serverClient.Container;
                        var env = container.Resolve<ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment>();
                        var dataModel = (ALNEVIO.RSProduction.Framework.Data.Model.IDataModel)serverClient.GetDataModel();
                        CurrentClientRunner = new IOInterfaceClientRunner(env, dataModel, container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.ILog>(), container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.Event.IEventDispatcher>(), container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.Threading.IDispatcherHelper>());
                    }
                }
                catch { }
            }
            // Reached only after the runner is built, and runs on the polling thread.
            this.CurrentClientRunner.SearchForIOInterface();
        }

        public IComponent Clone()
        {
            // Returns a fresh, uninitialized instance; no state is copied.
            return new IOInterfaceComponent();
        }



        #endregion




    }
}
