using System;
using System.Windows.Forms;
using System.Windows;

using PriroRia.Services;

using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System.IO;
using PriroRia.Data;
using Telerik.Windows.Controls;

namespace RSButlerTrayApplication
{
    /// <summary>
    /// This is the app context for the WPF application running in it's own STA thread. We will
    /// use this to create the ViewManager that will in turn create it's own WPF Application and
    /// subsequently own the rest of the objects in WPF view-land.
    /// </summary>
    public class STAButlerApplicationContext : ApplicationContext
    {
        private ViewManager _viewManager;
        private RSButler _butler;
        private ILog _log;

        public STAButlerApplicationContext() 
        {
            //Initialize the unity container
            IUnityContainer iocContainer = new UnityContainer();

            var theme = new Windows8Theme();
            StyleManager.ApplicationTheme = theme;

            //Create Log object
            _log = new Log();

            //Register in IOC container so that it will be injected
            iocContainer.RegisterInstance<ILog>(_log);

            // Settings live in the per-user local data folder so each user saves to a file of
            // their own.
            string settingsPath = System.IO.Path.Combine(LocalDataDirectory,"settings.xml");

            //When installing using ClickOnce - we need to make sure that we copy the local settings file to avoid save conflicts in admin roaming profile.
            if (!File.Exists(settingsPath))
            {
                string settingsOrigin = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\Data\settings.xml");
                if (File.Exists(settingsOrigin))
                {
                    // The file is moved, not copied, so the file next to the installation is gone
                    // after the first run of any user.
                    File.Move(settingsOrigin, settingsPath);
                }
            }

            // Settings must be loaded before the butler is created, since the butler receives them
            // in its constructor.
            IButlerSettings settings = ButlerSettings.Load(settingsPath);

            _butler = new RSButler(iocContainer,_log,settings);
            _butler.Initialize();
            // The butler is started before the ViewManager subscribes, so state changes raised
            // during start-up do not reach the tray icon.
            _butler.Start();

            //The ViewManager creates everything else that is displayed to the user in the WPF realm
            _viewManager = new ViewManager(_butler,_log,this);
            _butler.OnStateChange += _viewManager.OnStatusChange;
        }

        private string LocalDataDirectory
        {
            get
            {
                string basePath = System.IO.Path.Combine(new string[]{
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Contoso Systems",
                "RS Butler",
                "Data"});

                // CreateDirectory does nothing when the folder already exists, so calling it on
                // every read is harmless.
                System.IO.Directory.CreateDirectory(basePath);
                return basePath;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes before stopping so the stop's state changes are not sent to a view
            // manager that is being released.
            if (_butler != null && _viewManager != null)
            {
                _butler.OnStateChange -= _viewManager.OnStatusChange;
            }

            if (_butler != null)
            {
                _butler.Stop();
            }

            _butler = null;
            _viewManager = null;
        }
    }
}
