using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.ClientStartup;
using ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel;
using Microsoft.Practices.Unity;
using Prism.Regions;

namespace Client
{
    /// <summary>
    /// The client's start: builds the container, shows the shell with the start-up screens in its
    /// region and, once a user has logged in and the framework is initialised, the modules.
    /// </summary>
    public partial class App : Application, IRSProductionApplication
    {
        const string ShellRegion = ClientContainer.ShellRegion;

        /// <summary>The application's container, as the shell reads it from Application.Current.</summary>
        public IUnityContainer Container { get; private set; }

        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        partial void InitializeModules();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Container = ClientContainer.Create(this);

            // The shell shows the last view added to its region.
            var shell = Container.Resolve<ShellView>();
            shell.DataContext = Container.Resolve<ShellViewModel>();
            var region = Container.Resolve<IRegionManager>().Regions[ShellRegion];
            region.Views.CollectionChanged += (s, a) => ((ContentControl)shell.ShellRegion).Content = region.Views.LastOrDefault();
            MainWindow = shell;
            shell.Show();

            // Until a terminal type is chosen the start-up asks for the installation and the
            // terminal type, otherwise for the log-in; the log-in boots the framework behind the
            // loading screen, and the modules start once the framework is initialised.
            var startup = Container.Resolve<RSPClientStartupModule>();
            startup.RegisterViews();
            var messenger = Container.Resolve<IMessenger>();
            messenger.Register<FrameworkLoadingMessage>(this, OnFrameworkLoading);
            messenger.Register<FrameworkInitialized>(this, OnFrameworkInitialized);
            if (!Container.Resolve<ILocalDataStore>().IsConfigured)
            {
                startup.Show<InstallationSelectionViewModel>();
                return;
            }
            startup.ShowAuthentication();
        }

        void OnFrameworkLoading(FrameworkLoadingMessage message)
        {
            Container.Resolve<RSPClientStartupModule>().Show<FrameworkLoadingViewModel>();
        }

        /// <summary>
        /// Starts the modules on the initialised framework; a failed start (the definitions not
        /// loaded) leaves the loading screen in its failed state, with its reload.
        /// </summary>
        void OnFrameworkInitialized(FrameworkInitialized message)
        {
            if (message.Error != null)
            {
                Container.Resolve<IMessenger>().Send(new FrameworkInitializeFailed { Message = message.Message, Error = message.Error });
                return;
            }
            InitializeModules();
        }

        public void ShowMessagePrompt(string caption, string message)
        {
            Dispatcher.Invoke(() => MessageBox.Show(message, caption));
        }

        public void CloseApplication(bool option)
        {
            Dispatcher.Invoke(Shutdown);
        }

        /// <summary>
        /// Starts the client again after the given seconds (with the non-empty arguments on its
        /// command line) and closes this one.
        /// </summary>
        public void RestartApplication(bool option1, int seconds, bool option2, string argument1, string argument2, string argument3, string argument4, string argument5)
        {
            var arguments = string.Join(" ", new[] { argument1, argument2, argument3, argument4, argument5 }.Where(a => !string.IsNullOrEmpty(a)));
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(t => Dispatcher.Invoke(() =>
            {
                Process.Start(ResourceAssembly.Location, arguments);
                Shutdown();
            }));
        }
    }
}
