/*
 * Lets the user pick a terminal type and startup options, and stores them in the local data store
 * before moving on to authentication. The constructor copies the stored flags into bindable
 * properties and builds the set-type and clear commands. It also sets the main window title from
 * version details through the dispatcher, and hooks ViewLoaded so the initialization guided tour
 * starts once. Setting a terminal type saves the command's string argument as the startup module
 * together with the current flags, then shows authentication whether or not saving succeeded.
 * Clearing resets the flags and clears the store.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Library.DataRepositoryShared;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel
{
    public class SelectTerminalTypeViewModel : ViewModelBase
    {
        readonly ILocalDataStore _settings;
        readonly IUnityContainer _container;
        readonly IGuidedTourService guidedTourService;
        ICommand _cmdStartIntroduction;

        public SelectTerminalTypeViewModel(ILocalDataStore localStore, IUnityContainer container, IGuidedTourService guidedTourService) : base(container)
        {


            _settings = localStore;
            _container = container;
            this.guidedTourService = guidedTourService;

            // A failed read is only logged. Any flag not yet read keeps its default of false.
            try
            {
                StartIOModule = _settings.StartIOModule;
                StartInFullscreen = _settings.StartInFullScreen;
                IsConfigured = _settings.IsConfigured;
                EnableSSOLogin = _settings.EnableSSOLogin;
            }
            catch (Exception ex)
            {
                _container.Resolve<ILog>().UnhandledException(ex);
            }

            // The terminal type arrives as the command parameter string and is stored unchanged as
            // the startup module.
            SetTerminalType = new RelayCommand<string>((terminalType) =>
            {
                try
                {
                    _settings.StartupModule = terminalType;
                    _settings.IsConfigured = IsConfigured;
                    _settings.StartInFullScreen = StartInFullscreen;
                    _settings.StartIOModule = StartIOModule;
                    _settings.EnableSSOLogin = EnableSSOLogin;
                }
                catch (Exception ex)
                {
                    _container.Resolve<ILog>().UnhandledException(ex);
                }

                // This call is outside the try block, so navigation goes ahead even when writing
                // the settings threw.
                _container.Resolve<RSPClientStartupModule>().ShowAuthentication();
            });

            // The property setters raise notifications, so bound controls show the reset flags
            // before the store itself is cleared.
            ClearSettings = new RelayCommand(() =>
            {
                StartInFullscreen = false;
                StartIOModule = false;
                IsConfigured = false;
                EnableSSOLogin = false;

                _container.Resolve<ILocalDataStore>().ClearStorage();
            });

            // For example, if Version returns "5.2" and the build number is "117", the title
            // starts "RS Production 5.2.117 - " and continues with the nickname and the build date
            // in brackets.
            var devtxt = string.Format("RS Production {0}.{1} - {2} ({3})", Version, TypeHelper.GetBuildNumber(),
                                                TypeHelper.GetFullNickname(), BuildDate);

            // The window title must be set on the UI thread, so the assignment goes through the
            // dispatcher helper.
            _container.Resolve<IDispatcherHelper>().Invoke(() =>
            {
                System.Windows.Application.Current.MainWindow.Title = devtxt;
            });
            this.ViewLoaded += AuthenticationViewModel_ViewLoaded;
        }
        /// <summary>
        /// The handler unsubscribes itself, so the tour starts only on the first load of the view.
        /// </summary>
        void AuthenticationViewModel_ViewLoaded(object sender, EventArgs e)
        {
            //Start guided tour
            guidedTourService.Start(GuidedTour.Initialization);

            this.ViewLoaded -= AuthenticationViewModel_ViewLoaded;
        }
        #region Properties

        public String BackgroundUrl
        {
            get
            {
                return global::Module.ClientStartup.UI.UIHelper.GetStartupBackground();
            }
        }

        public RelayCommand<string> SetTerminalType { get; private set; }

        public RelayCommand ClearSettings { get; private set; }

        bool isConfigured;

        /// <summary>
        /// Each flag property raises its change through NotifyPropertyChangedGUI, and only when the
        /// value actually changes.
        /// </summary>
        public bool IsConfigured
        {
            get
            {
                return isConfigured;
            }
            set
            {
                if (isConfigured != value)
                {
                    isConfigured = value;
                    NotifyPropertyChangedGUI(() => IsConfigured);
                }
            }
        }

        bool startInFullscreen;
        public bool StartInFullscreen
        {
            get
            {
                return startInFullscreen;
            }
            set
            {
                if (startInFullscreen != value)
                {
                    startInFullscreen = value;
                    NotifyPropertyChangedGUI(() => StartInFullscreen);
                }
            }
        }

        bool startIOModule;
        public bool StartIOModule
        {
            get
            {
                return startIOModule;
            }
            set
            {
                if (startIOModule != value)
                {
                    startIOModule = value;
                    NotifyPropertyChangedGUI(() => StartIOModule);
                }
            }
        }

        bool enableSSOLogin;

        public bool EnableSSOLogin
        {
            get
            {
                return enableSSOLogin;
            }
            set
            {
                if (enableSSOLogin != value)
                {
                    enableSSOLogin = value;
                    NotifyPropertyChangedGUI(() => EnableSSOLogin);
                }
            }
        }

        public string Version
        {
            get
            {
                return TypeHelper.GetAssemblyVersion();
            }
            set
            {
                //For serialization
            }
        }

        public string BuildDate
        {
            get
            {
                return TypeHelper.GetAssemblyDateString();
            }
            set
            {
                //For serialization
            }
        }

        public string VersionNickname
        {
            get
            {
                return TypeHelper.GetFullNickname();
            }
        }

        #endregion

    }


}
