/*
 * Backs the settings window. StandardSettings copies the installation name and the host:port part
 * of the job server URL out of the butler settings for editing. SettingsViewModel offers commands
 * to start or stop the butler and its watchdog, save settings and exit. Saving writes the settings
 * and then restarts the butler. Button captions follow the butler's state through OnStateChange,
 * which is marshalled to the UI thread.
 */
using System;
using System.Windows.Media;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using PriroRia.Services;
using PriroRia.Data;
using Microsoft.Win32;

namespace RSButlerTrayApplication.ViewModels
{
    public class StandardSettings
    {
        private IButlerSettings _settings;
        private string _installation = "";
        private string _serverUrl = "";
        public StandardSettings(IButlerSettings settings)
        {
            _settings = settings;

            _installation = _settings.Installation;
            string adress = _settings.JobServerUrl;

            int hA = -1;
            int his = _settings.JobServerUrl.IndexOf("http://");
            if (his >= 0)
            {
                int sC = his + "http://".Length;
                adress = adress.Substring(sC, adress.Length - sC);
            }

            hA = adress.IndexOf("/");

            if (hA > 0)
            {
                _serverUrl = adress.Substring(0, hA);
            }
            else
            {
                _serverUrl = "server:port";
            }
        }

        public string Installation
        {
            get { return _installation; }
            set { _installation = value; }
        }

        public string SeverUrl
        {
            get { return _serverUrl; }
            set { _serverUrl = value; }
        }
    }



    /// <summary>
    /// This is the data context for the settings window. It provides commands to start/stop
    /// the butler and the watchdog, to save the settings and to exit the application.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {

        private RSButler _butler;
        private StandardSettings _settings;
        public RelayCommand ExitApplicationCommand { get; set; }
        public RelayCommand StartStopButlerCommand { get; set; }
        public RelayCommand StartStopWatchdogCommand { get; set; }
        public RelayCommand SaveButlerSettingsCommand { get; set; }


        private string _watchdogButtonCaption = "N/A";
        private string _butlerButtonCaption = "N/A";

        ViewManager _vm;

        public SettingsViewModel(ViewManager vm, RSButler butler)
        {
            _butler = butler;
            _vm = vm;

            // DispatcherHelper must be initialized before state changes arrive; ViewManager does
            // this before it constructs this model.
            _butler.OnStateChange += _butler_OnStateChange;

            _settings = new StandardSettings(butler.Settings);

            // setup our commands:
            this.ExitApplicationCommand = new RelayCommand(this.ExitApplication);
            this.StartStopButlerCommand = new RelayCommand(this.StartStopButler);
            this.StartStopWatchdogCommand = new RelayCommand(this.StartStopWatchdog);
            this.SaveButlerSettingsCommand = new RelayCommand(this.SaveButlerSettings);
            this.SaveStandardButlerSettingsCommand = new RelayCommand(this.SaveStandardButlerSettings);       
        }

        private void SaveStandardButlerSettings()
        {
            _butler.Settings.Installation = _settings.Installation;
            _butler.Settings.JobServerUrl = string.Format("http://{0}/{1}/api/data/", _settings.SeverUrl, _settings.Installation);
            SaveButlerSettings();
        }

        private void SaveButlerSettings()
        {
            _butler.Settings.Save();
            // The butler is started again after every save, whatever state it was in before.
            RestartButler();
        }

        public string WatchdogButtonCaption
        {
            get
            {
                return _watchdogButtonCaption;
            }
            set
            {
                // PropertyChanged is raised only when the caption actually changes; both captions
                // read "N/A" until UpdateGUI first runs.
                if (value != _watchdogButtonCaption)
                {
                    _watchdogButtonCaption = value;

                    RaisePropertyChanged(() => this.WatchdogButtonCaption);
                }

            }
        }

        public string ButlerButtonCaption
        {
            get
            {
                return _butlerButtonCaption;
            }
            set
            {
                if(value != _butlerButtonCaption)
                {
                    _butlerButtonCaption = value;

                    RaisePropertyChanged(() => this.ButlerButtonCaption);
                }

            }
        }

        void _butler_OnStateChange()
        {
            // CheckBeginInvokeOnUI runs UpdateGUI on the UI thread, directly if already there and
            // queued otherwise, because the captions are bound to the view.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                UpdateGUI();
            });

        }

        void UpdateGUI()
        {
            if (_butler.Settings.WatchdogIsActive)
            {
                WatchdogButtonCaption = "Disable watchdog";
            }
            else
            {
                WatchdogButtonCaption = "Enable watchdog";
            }
            
            // Only the Running state counts as running; Starting, ExecutingJob and all other
            // states show "Start Butler".
            if(_butler.State == ButlerState.Running)
            {
                ButlerButtonCaption = "Stop Butler";
            }
            else 
            {
                ButlerButtonCaption = "Start Butler";
            }

        }

        void ExitApplication()
        {
            _vm.Shutdown();
        }

        void StartStopWatchdog()
        {
            // The toggle reads the saved watchdog flag in settings, not the butler state;
            // UpdateGUI is called directly because button commands execute on the UI thread.
            if (_butler.Settings.WatchdogIsActive)
            {
                _butler.StopWatchdog();
            }
            else
                _butler.StartWatchdog();

            UpdateGUI();
        }

        void RestartButler()
        {
            // Stop is called only when the state is Running; in any other state Start is called
            // directly.
            if (_butler.State == ButlerState.Running)
            {
                _butler.Stop();

            }

            _butler.Start();  

            UpdateGUI();
        }

        void StartStopButler()
        {
            if(_butler.State == ButlerState.Running)
            {
                _butler.Stop();
                
            }
            else
                _butler.Start();  

            UpdateGUI();
        }

        public ImageSource Icon
        {
            get;
            internal set;
        }

        /// <summary>
        /// Returns the butler's own settings object, so changes made through it apply directly,
        /// whereas StandardSettings holds copies.
        /// </summary>
        public IButlerSettings AdvancedSettings
        {
            get
            {
                return _butler.Settings;
            }
        }

        public StandardSettings StandardSettings
        {
            get
            {
                return _settings;
            }
        }

        public RelayCommand SaveStandardButlerSettingsCommand
        {
            get;
            private set;
        }

    }
}
