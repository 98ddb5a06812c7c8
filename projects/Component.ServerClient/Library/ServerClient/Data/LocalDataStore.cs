/*
 * Supplies application settings and data folders for the server side, keeping every value in
 * memory only. Most settings return a fixed value from their getter, and their setter either
 * throws NotImplementedException or discards the value. A few settings keep what callers assign:
 * the selected local database path, the GPU flags and the banner and version-check flags. The
 * directory helpers build paths under a Data folder next to the current working directory and
 * create each folder when it is first asked for. GetCurrentDataDirectory picks the installation
 * subfolder from the stored installation number, or else from GlobalSettings.LastInstallation.
 */
using System;
using System.IO;
using Microsoft.Practices.Unity;
using System.Windows;
using ALNEVIO.RSProduction.Framework.UI.Data;

namespace Library.ServerClient.Data
{
    /// <summary>
    /// Provides local application settings values in a convenient fashion.
    /// </summary>
    internal class LocalDataStore : ILocalDataStore
    {
        private IUnityContainer _container;
        private bool _ctrlWasActiveDuringStartup;

        #region Settings nested class
        public class Settings
        {
            public string MACAddress { get; set; }
            public string MetaServerAddress { get; set; }
            public Guid StoredUserID { get; set; }
            public string StoredUserName { get; set; }
            public long StoredInstallationID { get; set; }
            public string StoredPassword { get; set; }
            public bool RebootMachineWhenShuttingDown { get; set; }
            public bool AutomaticShutdownEnabled { get; set; }
            public bool IsConfigured { get; set; }
            public bool StartIOModule { get; set; }
            public Guid TerminalID { get; set; }
            public string StartupModule { get; set; }
            public bool StartInFullScreen { get; set; }
            public bool DisableConfirmExit { get; set; }
            public bool UseTCP { get; set; }
            public bool RememberMe { get; set; }
            public bool StartInDiagnosticMode { get; set; }
            public string SelectedLocalDbPath { get; set; }
        }
        #endregion

        private static readonly object _thelock = new object();

        /// <summary>
        /// Holds the per-instance values that can change at run time; its SelectedLocalDbPath backs
        /// the public property, and GetCurrentDataDirectory reads its StoredInstallationID,
        /// treating zero as no installation chosen.
        /// </summary>
        private Settings _localSettings = new Settings();
        /// <summary>
        /// Backs the GPU flags and supplies LastInstallation as the fallback folder name; each
        /// store creates its own instance, so these values are not shared between LocalDataStore
        /// objects.
        /// </summary>
        private GlobalSettings _globalSettings = new GlobalSettings();

        public LocalDataStore(IUnityContainer container)
        {
            this._container = container;
        }

        /// <summary>
        /// Reading returns a constant, but assigning throws NotImplementedException, so shared
        /// configuration code must not write this setting through the interface.
        /// </summary>
        public string MetaServerAddress { get { return "app007.metaserver.example"; } set { throw new NotImplementedException("Not applicable at server side"); } }

        /// <summary>
        /// Yields the Local models folder under the application directory and creates it if it does
        /// not exist.
        /// </summary>
        public string GetLocalDataDirectory()
        {
            return GetDataDirectory("Local models");
        }

        /// <summary>
        /// Keeps whatever the caller assigns in _localSettings, so the value lasts only as long as
        /// this instance.
        /// </summary>
        public string SelectedLocalDbPath { get { return this._localSettings.SelectedLocalDbPath; } set { _localSettings.SelectedLocalDbPath = value; } }

        /// <summary>
        /// Appends the name to the application directory and ensures the folder exists; for
        /// example, "1234" with base C:\Srv\bin\..\Data gives C:\Srv\bin\..\Data\1234, while a
        /// rooted argument replaces the base, because Path.Combine drops the parts before a rooted
        /// one.
        /// </summary>
        public string GetDataDirectory(string suggestedInstallation)
        {

            var installationFolder = Path.Combine(GetApplicationDirectory(), suggestedInstallation);

            EnsurePath(installationFolder);

            return installationFolder;
        }

        /// <summary>
        /// CreateDirectory also creates any missing parent folders, so one call covers the whole
        /// path; the Exists test only skips the call when the folder is already there.
        /// </summary>
        private void EnsurePath(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Resolves against the process working directory, not the executable's folder, so the
        /// result moves if the working directory changes; the ".." stays literal in the string, so
        /// C:\Srv\bin gives C:\Srv\bin\..\Data, which the file system treats as C:\Srv\Data.
        /// </summary>
        public string GetApplicationDirectory()
        {
            var value = Path.Combine(Directory.GetCurrentDirectory(), "..", "Data");
            EnsurePath(value);
            return value;
        }

        /// <summary>
        /// Passes straight through to _globalSettings, where the value starts as false.
        /// </summary>
        public bool BrowserGPUEnabled
        {
            get
            {
                return _globalSettings.BrowserGPUEnabled;
            }
            set
            {
                _globalSettings.BrowserGPUEnabled = value;
            }
        }

        /// <summary>
        /// Starts as true because of the field initializer in GlobalSettings.
        /// </summary>
        public bool ApplicationGPUEnabled
        {
            get
            {
                return _globalSettings.ApplicationGPUEnabled;
            }
            set
            {
                _globalSettings.ApplicationGPUEnabled = value;
            }
        }

        /// <summary>
        /// Chooses the folder name in two steps: a nonzero StoredInstallationID such as 1234 gives
        /// "1234", and otherwise LastInstallation is used; if both are missing, a plain Exception
        /// is thrown before any folder is created.
        /// </summary>
        public string GetCurrentDataDirectory()
        {
            string suggestedInstallation = null;
            if (this._localSettings != null && _localSettings.StoredInstallationID != 0)
            {
                suggestedInstallation = _localSettings.StoredInstallationID.ToString();
            }

            if (suggestedInstallation == null)
            {
                if (string.IsNullOrEmpty(_globalSettings.LastInstallation))
                    throw new Exception("Application settings are not complete enough to save settings file yet, missing installation number.");
                suggestedInstallation = _globalSettings.LastInstallation;
            }

            return GetDataDirectory(suggestedInstallation);
        }

        public string StoredPassword { get { return "<stored-password>"; } set { throw new NotImplementedException("Not applicable at server side"); } }

        public string StoredUserName { get { return "admin"; } set { throw new NotImplementedException("Not applicable at server side"); } }

        public bool IsConfigured { get { return false; } set { throw new NotImplementedException("Not applicable at server side"); } }
        public Guid TerminalID { get { return new Guid(); } set { throw new NotImplementedException("Not applicable at server side"); } }
        public string StartupModule { get { return "SERVER"; } set { throw new NotImplementedException("Not applicable at server side"); } }
        public string MACAddress { get { return ""; } set { throw new NotImplementedException("Not applicable at server side"); } }
        public bool StartInFullScreen { get { return false; } set { throw new NotImplementedException("Not applicable at server side"); } }
        public bool StartIOModule { get { return false; } set { throw new NotImplementedException("Not applicable at server side"); } }
        /// <summary>
        /// GetCurrentDataDirectory reads the installation number from _localSettings, not from this
        /// property, so this fixed value does not choose the data folder.
        /// </summary>
        public long StoredInstallationID { get { return 999999; } set { throw new NotImplementedException("Not applicable at server side"); } }
        public long IsolatedStorageSizeInMB { get { return 512; } set { throw new NotImplementedException("Not applicable at server side"); } }

        public Guid StoredUserID { get { return new Guid("0B413A15-1DCE-4E48-8CBB-108102C632D5"); } set { throw new NotImplementedException("Not applicable at server side"); } }
        public bool RebootMachineWhenShuttingDown { get { return false; } set { throw new NotImplementedException("Not applicable at server side"); } }
        public bool AutomaticShutdownEnabled { get { return false; } set { throw new NotImplementedException("Not applicable at server side"); } }

        /// <summary>
        /// Has no effect; values held in _localSettings and _globalSettings stay as they are.
        /// </summary>
        public void ClearStorage()
        {

        }

        public bool StartInDiagnosticMode
        {
            get { return false; }
            set { throw new NotImplementedException("Not applicable at server side"); }
        }

        /// <summary>
        /// Both the free space and the quota report zero.
        /// </summary>
        public long AvailableFreeSpace
        {
            get
            {
                return 0;
            }
        }

        public long Quota
        {
            get
            {
                return 0;
            }
        }

        public bool UseTCP
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotImplementedException("Not applicable at server side");
            }
        }

        public bool RememberMe
        {
            get { return false; }
            set { throw new NotImplementedException("Not applicable at server side"); }
        }

        public bool StartedInManualMode
        {
            get { throw new NotImplementedException("Not applicable at server side"); }
        }

        /// <summary>
        /// Unlike most setters here, this one silently drops the assigned value, so writes succeed
        /// but reads still return false.
        /// </summary>
        public bool DisableConfirmExit
        {
            get { return false; }
            set {
                // IGNORE
            }
        }

        public bool StartedWithNewClientID
        {
            get { return false; }
        }


        /// <summary>
        /// The proxy settings from here on accept writes without error and ignore them, so their
        /// getters always return the same constants.
        /// </summary>
        public bool WebProxyEnabled
        {
            get { return false; }
            set
            {
                // IGNORE
            }
        }

        public string WebProxyAddress
        {
            get { return ""; }
            set
            {
                // IGNORE
            }
        }

        public int WebProxyPort
        {
            get { return -1; }
            set
            {
                // IGNORE
            }
        }

        #region Nested type: GlobalSettings

        /// <summary>
        /// Holds the GPU switches and the last installation name; BrowserGPUEnabled starts false
        /// and LastInstallation starts null until assigned.
        /// </summary>
        public class GlobalSettings
        {
            private bool _browserGPUEnabled;
            public string LastInstallation { get; set; }
            public bool BrowserGPUEnabled
            {
                get
                {
                    return _browserGPUEnabled;
                }
                set
                {
                    _browserGPUEnabled = value;
                }
            }

            public bool ApplicationGPUEnabled
            {
                get
                {
                    return _applicationGPUEnabled;
                }
                set
                {
                    _applicationGPUEnabled = value;
                }
            }

            /// <summary>
            /// This initializer is the only reason ApplicationGPUEnabled defaults to true while
            /// BrowserGPUEnabled defaults to false.
            /// </summary>
            private bool _applicationGPUEnabled = true;
        }

        #endregion

        public bool StylusSupport
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// These two plain auto-properties keep assigned values in memory and start as false.
        /// </summary>
        public bool BannerDisabled { get; set; }
        public bool DisableVersionCheck { get; set; }


        public Library.DataRepositoryShared.IKeyValueStore Variables
        {
            get { throw new NotImplementedException(); }
        }

        string ALNEVIO.RSProduction.Framework.UI.Data.ILocalDataStore.LastMainWindowSavedState
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }


        public string this[string key]
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool UseDefaultWebProxyCredentials
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string StoredInstallation
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool AutomaticLogin
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool EnableSSOLogin
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

    }
}
