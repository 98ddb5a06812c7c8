/*
 * Persists the application's settings as XML files under the user's local application data folder:
 * one global file shared by all installations and, per installation number, a local settings file
 * and a key-value variables file. The constructor records held modifier keys, then loads global
 * settings, local settings and variables in that order, because each later file name is derived
 * from the installation number found in the data loaded before it. Every public setter changes the
 * in-memory object and rewrites both settings files through SaveAppSettings and Serialize, which
 * writes a temporary file, runs it through the encryption helper and copies it over the target.
 * Asking for the application directory also moves data from two older folders into the current
 * one.
 */
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml.Serialization;
using ALNEVIO.RSProduction.Framework;
using Library.DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.UI.Data
{
	public class LocalDataFileStore : ILocalDataStore
	{
        private bool ctrlWasActiveDuringStartup;
        private bool altWasActiveDuringStartup;
        private IUnityContainer container;
		private readonly ALNEVIO.RSProduction.Framework.Infrastructure.ILog log;

        public LocalDataFileStore(IUnityContainer container, ALNEVIO.RSProduction.Framework.Infrastructure.ILog log)
        {
            // Modifier keys are read once here, so StartedInManualMode and StartedWithNewClientID
            // report the keys held when the store was created, not later.
            ctrlWasActiveDuringStartup = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            altWasActiveDuringStartup = (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;

            this.container = container;
			this.log = log;

			// The helper is created and configured before the loads below because Deserialize and
			// Serialize both go through it.
			encryptionHelper = new XmlEncryptionHelper(log);
			encryptionHelper.UseMachineKeyStore = false;

			// Exceptions from loading are swallowed so construction always completes; the two
			// calls must stay in this order because the variables file name is built from the
			// installation number that OpenAppSettings loads.
			try
			{
				OpenAppSettings();
				OpenLocalVariables();
			}
			catch (Exception)
			{ }
		}

		private void OpenLocalVariables()
		{
			// The variables file sits beside the local settings file in the current installation's
			// folder.
			var keyValueStoreFileName = GetLocalVariablesFileName();
			keyValueStore = new BasicKeyValueStore(keyValueStoreFileName);
		}

		/// <summary>
		/// Stays null if opening the variables store threw during construction.
		/// </summary>
		public IKeyValueStore Variables
		{
			get { return keyValueStore; }
		}

		/// <summary>
		/// Imports a settings export left in the local application data folder: the exported local
		/// settings become current, the global settings are reset with LastInstallation set to the
		/// exported installation number, both files are saved, and only then is the export deleted.
		/// If saving throws, the catch skips the delete, so the import is tried again at the next
		/// start.
		/// </summary>
		private void CheckForExportedSettingsFromSL()
		{
			try
			{
				var filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SLExportedRSProductionSettings.xml");
				if (File.Exists(filename))
				{
					localSettings = Deserialize<Settings>(filename);
					globalSettings = new GlobalSettings();
					// LastInstallation is written to the global file so later starts, which begin
					// with no local settings, look in the same installation folder.
					globalSettings.LastInstallation = localSettings.StoredInstallationID.ToString();

					SaveAppSettings();
					File.Delete(filename);
				}
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Resets both settings objects to defaults and writes them, ignoring write errors. With
		/// StoredInstallationID back to 0 and LastInstallation back to "0", the local file is
		/// written into the "0" folder, so the previous installation's local settings file stays on
		/// disk.
		/// </summary>
		public void ClearStorage()
		{
			// SaveAppSettings takes this same lock again; Monitor locks are reentrant on one
			// thread, so this does not deadlock.
			lock (thelock)
			{
				try
				{
					globalSettings = new GlobalSettings();
					localSettings = new Settings();
					SaveAppSettings(true);
				}
				catch (Exception)
				{ }
			}
		}

		/// <summary>
		/// Static, so loads, saves and the saved-settings scan of every instance in the process
		/// take turns on one lock.
		/// </summary>
		private static readonly object thelock = new object();

		private void OpenAppSettings()
		{
			// Runs first so that an imported export is what the code below then loads.
			CheckForExportedSettingsFromSL();

			lock (thelock)
			{
				try {
					string filterXMLFilename = this.CreateGlobalSettingsFilename();

					if (System.IO.File.Exists(filterXMLFilename))
					{
						this.globalSettings = Deserialize<GlobalSettings>(filterXMLFilename);
					}
					else
					{
						this.globalSettings = new GlobalSettings();
					}

				} catch {
					// A file that exists but cannot be read, even by Deserialize's plain XML
					// fallback, gives defaults in memory; the file on disk is left as is until the
					// next save.
					this.globalSettings = new GlobalSettings();
				}

				// Global settings must be loaded before this point: while localSettings is still
				// null, GetCurrentDataDirectory and GetInstallationID take the installation number
				// from globalSettings.LastInstallation to build this file name.
				try {
					string filterXMLFilename = this.CreateLocalSettingsFilename();

					if (System.IO.File.Exists(filterXMLFilename))
					{
						this.localSettings = Deserialize<Settings>(filterXMLFilename);
					}
					else
					{
						this.localSettings = new Settings();
					}
				} catch {
					this.localSettings = new Settings();
				}
			}
		}

		/// <summary>
		/// Per-installation settings, written by XmlSerializer as Local-Settings-&lt;id&gt;.config.
		/// The constructor sets the defaults that a missing file gets; when a file is loaded, each
		/// element it contains overwrites the matching default.
		/// </summary>
		public class Settings
		{
			public Settings()
			{
				RememberMe = true;
				IsConfigured = true;
				EnableSSOLogin = false;
			}

			/// <summary>
			/// Filled in by GetAllSavedSettings with the file a setting was read from; as a public
			/// property it is also written to the file like the rest.
			/// </summary>
			public String FilePath
			{
				get; set;
			}

			public String MACAddress
			{
				get; set;
			}

			public String MetaServerAddress
			{
				get; set;
			}

			public Guid StoredUserID
			{
				get; set;
			}

			public String StoredUserName
			{
				get; set;
			}

			public String StoredInstallation
			{
				get; set;
			}

			/// <summary>
			/// Zero means no installation is set; GetCurrentDataDirectory then uses the global
			/// LastInstallation instead.
			/// </summary>
			public long StoredInstallationID
			{
				get; set;
			}

			public String StoredPassword
			{
				get; set;
			}

			public bool RebootMachineWhenShuttingDown
			{
				get; set;
			}

			public bool AutomaticShutdownEnabled
			{
				get; set;
			}

			public bool IsConfigured
			{
				get; set;
			}

			public bool StartIOModule
			{
				get; set;
			}

			public Guid TerminalID
			{
				get; set;
			}

			public string StartupModule
			{
				get; set;
			}

			public bool StartInFullScreen
			{
				get; set;
			}

			public bool DisableConfirmExit
			{
				get; set;
			}

			public bool UseTCP
			{
				get; set;
			}

			public bool RememberMe
			{
				get; set;
			}

			public bool StartInDiagnosticMode
			{
				get; set;
			}

			public string SelectedLocalDbPath
			{
				get; set;
			}

			public bool AutomaticLogin
			{
				get; set;
			}
			public bool EnableSSOLogin { get; set; }
		}

		/// <summary>
		/// Settings shared by every installation, stored once as Global-Settings.config directly in
		/// the application directory. Defaults come from the field initializers, for example web
		/// proxy port 8080, GPU use on for the application but off for the browser, and stylus
		/// support on.
		/// </summary>
		public class GlobalSettings
		{
			private bool applicationGPUEnabled = true;
			private bool browserGPUEnabled;
			private bool stylusSupport = true;
			private bool webProxyEnabled;
			private int webProxyPort = 8080;
			private bool useDefaultWebProxyCredentials;
			private string lastInstallation = "0";
			private bool bannerDisabled;

			public bool StylusSupport
			{
				get { return this.stylusSupport;}
				set { this.stylusSupport = value; }
			}

			public bool BannerDisabled
			{
				get { return this.bannerDisabled; }
				set { this.bannerDisabled = value; }
			}


			public bool BrowserGPUEnabled
			{
				get { return this.browserGPUEnabled;}
				set { this.browserGPUEnabled = value; }
			}

			public bool ApplicationGPUEnabled
			{
				get { return applicationGPUEnabled; }
				set { applicationGPUEnabled = value; }
			}

			public bool WebProxyEnabled
			{
				get { return this.webProxyEnabled; }
				set { this.webProxyEnabled = value; }
			}

			public String WebProxyAddress
			{
				get; set;
			}

			public int WebProxyPort
			{
				get { return this.webProxyPort; }
				set { this.webProxyPort = value; }
			}

			public String LastMainWindowSavedState
			{
				get; set;
			}

			public bool DisableVersionCheck
			{
				get; set;
			}

			public bool UseDefaultWebProxyCredentials
			{
				get { return useDefaultWebProxyCredentials;}
				set { useDefaultWebProxyCredentials = value; }
			}

			public String LastInstallation
			{
				get
				{
					// A null or empty value, whether loaded from a file or set in code, reads back
					// as "0", so directory lookups always get a folder name; after
					// LastInstallation = "" the data folder becomes LocalDataDirectory\0.
					if (string.IsNullOrEmpty(lastInstallation))
					{
						lastInstallation = "0";
					}
					return lastInstallation;
				}
				set { lastInstallation = value; }
			}
		}

		/// <summary>
		/// Returns the local settings of every folder beside the current installation folder that
		/// have both a user name and a meta-server address, each tagged with its file path. A
		/// folder that fails to load is logged and skipped; if the folder list itself cannot be
		/// built, an empty list is returned.
		/// </summary>
		public List<Settings> GetAllSavedSettings()
		{
			var result = new List<Settings>();
			lock (thelock)
			{
				try
				{
					// One level up from the current installation folder is the application
					// directory, so every installation folder there is scanned; a folder such as
					// "Local models" without a settings file is skipped. Getting the current
					// folder also creates it if missing.
					var baseDir = Path.Combine(GetCurrentDataDirectory(), @"..\");
					var environmentDirectories = Directory.GetDirectories(baseDir);
					foreach (var dir in environmentDirectories)
					{
						try
						{
							// Only the first file whose name starts with Local-Settings is read
							// from each folder.
							var fileCandidate = Directory.GetFiles(dir, "Local-Settings*").FirstOrDefault();
							if (!string.IsNullOrEmpty(fileCandidate))
							{
								var setting = this.Deserialize<Settings>(fileCandidate);
								if (!string.IsNullOrEmpty(setting.StoredUserName) && !string.IsNullOrEmpty(setting.MetaServerAddress))
								{
									var mac = setting.StoredUserID;
									setting.FilePath = fileCandidate;
									result.Add(setting);
								}
							}
						}
						catch (Exception e)
						{
							log.Error("Failed to load " + dir, e,"GetAllSavedSettings");
						}
					}
					return result;
				}
				catch
				{
					return result;
				}
			}
		}

		/// <summary>
		/// Writes the global file and then the local file under the static lock. With
		/// skipExceptions true a failure is dropped; otherwise it is rethrown to the caller, which
		/// for most setters is the code that assigned the property. If the global write succeeds
		/// and the local one throws, only the global file holds the new state.
		/// </summary>
		private void SaveAppSettings(bool skipExceptions = false)
        {
            lock (thelock)
            {
                try
                {
                    string filterXMLFilename = CreateGlobalSettingsFilename();
                    Serialize(globalSettings, filterXMLFilename);

                    filterXMLFilename = CreateLocalSettingsFilename();
                    Serialize(localSettings, filterXMLFilename);
                }
                catch
                {
                    if (skipExceptions)
                    {
                        return;
                    }
                    throw;
                }
            }
        }

        private void Serialize<T>(T obj, string path)
        {
            XmlSerializer s = new XmlSerializer(typeof(T));
            
            // The temporary file is in the same folder as the target with a "tmp-" prefix, so
            // Global-Settings.config is first written as tmp-Global-Settings.config.
            string tempPath = Path.Combine(Path.GetDirectoryName(path), "tmp-" + Path.GetFileName(path));
            try
            {
                using (FileStream fs = File.Create(tempPath))
                {
                    s.Serialize(fs, obj);
                }
                // The file is written and encrypted under a temporary name, and only then
                // replaces the settings file.
                encryptionHelper.EncryptXml(tempPath, "StoredPassword");
                // The copy overwrites any existing target; a failure before this line leaves the
                // previous file unchanged.
                File.Copy(tempPath, path, true);
            }
            finally
            {
                // Runs on success and failure alike, so the temporary file is removed in both
                // cases.
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }
        }

        /// <summary>
        /// Tries the encrypted reader first and, if it throws for any reason, reads the file as
        /// plain XML. When both fail, the second exception reaches the caller; the callers in this
        /// class catch it and use defaults or log it.
        /// </summary>
        private T Deserialize<T>(string path) where T : class
        {
            try
            {
                return encryptionHelper.ReadEncryptedXml(path, typeof(T)) as T;
            }
            catch
            {
                XmlSerializer s = new XmlSerializer(typeof(T));
                using (FileStream fs = File.OpenRead(path))
                {
                    return s.Deserialize(fs) as T;
                }
            }
        }

        private void EnsurePath(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Per instance, unlike the static thelock, so each new store checks the old folders again
        /// once.
        /// </summary>
        bool _dataFolderVerifiedCorrect;
        private object locker = new object();
        private BasicKeyValueStore keyValueStore;

        /// <summary>
        /// Moves data from two older folders into LocalDataDirectory the first time a folder is
        /// asked for. The flag is set only after both paths are handled, so if a move throws, the
        /// next GetApplicationDirectory call tries again.
        /// </summary>
        private void CheckAndRectifyDataFolders()
        {
            if (_dataFolderVerifiedCorrect)
                return;

            var oldLocalDataPath = Path.Combine(
                         Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                         "Programs",
                         "Example Vendor",
                         "RS Production",
                         "Data");
            CheckAndRectifyDataFolder(oldLocalDataPath);

            // The second older location is a Data folder next to the program's base directory.
            var oldSharedDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "Data");
            CheckAndRectifyDataFolder(oldSharedDataPath);

            _dataFolderVerifiedCorrect = true;
        }

        /// <summary>
        /// Merges one old folder into LocalDataDirectory and then deletes the old folder with
        /// everything left in it. It returns at once when the migration is marked done, checking
        /// again after taking the lock.
        /// </summary>
        private void CheckAndRectifyDataFolder(string wrongPath)
        {
            if (_dataFolderVerifiedCorrect)
                return;

            lock (locker)
            {
                if (_dataFolderVerifiedCorrect)
                    return;

                // Paths are compared as text; a path equal to the current folder or a missing old
                // folder means there is nothing to move.
                if (wrongPath != LocalDataDirectory && Directory.Exists(wrongPath))
                {
                    // Ensure that the new folder has been created
                    EnsurePath(LocalDataDirectory);

                    // Move files to the correct directory
                    var source = wrongPath.TrimEnd('\\', ' ');

                    // for all files, create directories and move
                    foreach (var dirPath in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories).GroupBy(s => Path.GetDirectoryName(s)))
                    {
                        // Files are grouped by folder and each folder path is rebased by replacing
                        // the old root text with the new one, so a file in <old root>\42 ends up
                        // in LocalDataDirectory\42.
                        var dir = dirPath.Key.Replace(source, LocalDataDirectory.TrimEnd('\\', ' '));
                        Directory.CreateDirectory(dir);
                        foreach (var file in dirPath)
                        {
                            var dest = Path.Combine(dir, Path.GetFileName(file)); ;
                            // File.Move does not overwrite, so an existing file in the new folder
                            // is deleted first and the copy from the old folder wins.
                            if (File.Exists(dest))
                            {
                                File.Delete(dest);
                            }
                            File.Move(file, dest);
                        }
                    }

                    // Remove the old folder
                    Directory.Delete(wrongPath, true);
                }
            }
        }

        /// <summary>
        /// Root of all data: the installation folders, Global-Settings.config and the "Local
        /// models" folder all sit directly below it.
        /// </summary>
        private string LocalDataDirectory
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Example Vendor", "RS Production", "Data");
            }
        }

        /// <summary>
        /// Every path in this class is derived from here, so the migration runs before a folder is
        /// first used. The folder is created if missing and returned as a full path.
        /// </summary>
        public string GetApplicationDirectory()
        {
            CheckAndRectifyDataFolders();

            EnsurePath(LocalDataDirectory);
            return Path.GetFullPath(LocalDataDirectory);
        }

        /// <summary>
        /// A non-zero StoredInstallationID from the local settings wins, otherwise the global
        /// LastInstallation names the folder. For example, local ID 0 and LastInstallation "42"
        /// give LocalDataDirectory\42, created if missing.
        /// </summary>
        public string GetCurrentDataDirectory()
        {
            string installationID = null;
            if (localSettings != null && localSettings.StoredInstallationID != 0)
            {
                installationID = localSettings.StoredInstallationID.ToString();
            }
            if (installationID == null)
            {
                if (string.IsNullOrEmpty(globalSettings.LastInstallation))
                {
                    throw new Exception("Application settings are not complete enough to save settings file yet, missing installation number.");
                }
                else
                {
                    installationID = globalSettings.LastInstallation;
                }
            }
            return GetDataDirectory(installationID);
        }

        /// <summary>
        /// Creates the named subfolder of the application directory if needed and returns its full
        /// path; the name is used as given.
        /// </summary>
        public string GetDataDirectory(string suggestedInstallation)
        {
            string directoryInfo = Path.Combine(GetApplicationDirectory(), suggestedInstallation);
            EnsurePath(directoryInfo);
            return Path.GetFullPath(directoryInfo);
        }

        /// <summary>
        /// This folder sits beside the installation folders, so GetAllSavedSettings also visits it.
        /// </summary>
        public string GetLocalDataDirectory()
        {
            return GetDataDirectory("Local models");
        }

        private String CreateLocalSettingsFilename()
        {
            var localDir = GetCurrentDataDirectory();
            return Path.Combine(localDir, "Local-Settings-" + GetInstallationID() + ".config");
        }

		private String GetLocalVariablesFileName()
		{
			var localDir = GetCurrentDataDirectory();
			return Path.Combine(localDir, "Local-Variables-" + GetInstallationID() + ".config");
		}

        /// <summary>
        /// While localSettings is still null, as on a normal start before the local file is loaded,
        /// the global LastInstallation supplies the number; LastInstallation "42" then gives
        /// Local-Settings-42.config.
        /// </summary>
        private string GetInstallationID()
        {
            string installationId;
            if (localSettings != null)
                installationId = localSettings.StoredInstallationID.ToString();
            else
                installationId = globalSettings.LastInstallation;
            return installationId;
        }

        /// <summary>
        /// The global file is kept in the application directory itself, outside any installation
        /// folder.
        /// </summary>
        private string CreateGlobalSettingsFilename()
        {
            var localDir = GetApplicationDirectory();
            return Path.Combine(localDir, "Global-Settings.config");
        }

        /// <summary>
        /// Both objects are replaced as a whole by OpenAppSettings and ClearStorage; every property
        /// below reads and writes them directly.
        /// </summary>
        private Settings localSettings;
        private GlobalSettings globalSettings;
        private XmlEncryptionHelper encryptionHelper;

        /// <summary>
        /// Each setter below changes the in-memory object first and then saves both files, so the
        /// new value stays in memory even if the save throws.
        /// </summary>
        public string MACAddress
        {
            get { return localSettings.MACAddress; }
            set
            {
                localSettings.MACAddress = value;
                SaveAppSettings();
            }
        }

        public bool StylusSupport
        {
            get { return globalSettings.StylusSupport; }
            set
            {
                globalSettings.StylusSupport = value;
                SaveAppSettings();
            }
        }

        public String LastMainWindowSavedState
        {
            get { return globalSettings.LastMainWindowSavedState; }
            set
            {
                globalSettings.LastMainWindowSavedState = value;
                SaveAppSettings();
            }
        }

        public bool BrowserGPUEnabled
        {
            get { return globalSettings.BrowserGPUEnabled; }
            set
            {
                globalSettings.BrowserGPUEnabled = value;
                SaveAppSettings();
            }
        }

        public bool ApplicationGPUEnabled
        {
            get { return globalSettings.ApplicationGPUEnabled; }
            set
            {
                globalSettings.ApplicationGPUEnabled = value;
                SaveAppSettings();
            }
        }

        public bool BannerDisabled
        {
            get { return globalSettings.BannerDisabled; }
            set
            {
                globalSettings.BannerDisabled = value;
                SaveAppSettings();
            }
        }

        public bool UseDefaultWebProxyCredentials
        {
            get { return globalSettings.UseDefaultWebProxyCredentials; }
            set
            {
                globalSettings.UseDefaultWebProxyCredentials = value;
                SaveAppSettings();
            }
        }

        public bool WebProxyEnabled
        {
            get { return globalSettings.WebProxyEnabled; }
            set
            {
                globalSettings.WebProxyEnabled = value;
                SaveAppSettings();
            }
        }

        public String WebProxyAddress
        {
            // With no proxy address stored, the meta-server address is returned, which in turn
            // falls back to a fixed default host.
            get { return globalSettings.WebProxyAddress ?? MetaServerAddress; }
            set
            {
                globalSettings.WebProxyAddress = value;
                SaveAppSettings();
            }
        }

        public int WebProxyPort
        {
            get { return globalSettings.WebProxyPort; }
            set
            {
                globalSettings.WebProxyPort = value;
                SaveAppSettings();
            }
        }

        public String MetaServerAddress
        {
            get
            {
                return localSettings.MetaServerAddress ?? ".metaserver.example";
            }
            set
            {
                localSettings.MetaServerAddress = value;
                SaveAppSettings();
            }
        }

        public bool StartInDiagnosticMode
        {
            get { return localSettings.StartInDiagnosticMode; }
            set
            {
                localSettings.StartInDiagnosticMode = value;
                SaveAppSettings();
            }
        }

        /// <summary>
        /// These report whether Ctrl or Alt was held when this store was constructed.
        /// </summary>
        public bool StartedInManualMode
        {
            get { return ctrlWasActiveDuringStartup; }
        }

        public bool StartedWithNewClientID
        {
            get
            {
                return altWasActiveDuringStartup;
            }
        }
        
        public bool UseTCP
        {
            get
            {
                return localSettings.UseTCP;
            }
            set
            {
                localSettings.UseTCP = value;
                SaveAppSettings();
            }
        }

        public bool RememberMe
        {
            get { return localSettings.RememberMe; }
            set
            {
                localSettings.RememberMe = value;
                SaveAppSettings();
            }
        }

        public Guid StoredUserID
        {
            get
            {
                // Read under the static settings lock, so it does not overlap a load or save.
                lock (thelock)
                {
                    if (localSettings.StoredUserID.ToString() == "")
                        return Guid.Empty;

                    return new Guid(localSettings.StoredUserID.ToString());
                }
            }
            set
            {
                localSettings.StoredUserID = value;
                SaveAppSettings();
            }
        }

        public String StoredUserName
        {
            get { return localSettings.StoredUserName ?? ""; }
            set
            {
                localSettings.StoredUserName = value;
                SaveAppSettings();
            }
        }

        public String StoredInstallation
        {
            get { return localSettings.StoredInstallation ?? ""; }
            set
            {
                localSettings.StoredInstallation = value;
                SaveAppSettings();
            }
        }

        /// <summary>
        /// The setter also stores the number as the global LastInstallation so later starts open
        /// the same folder: setting 42 saves LastInstallation "42" in Global-Settings.config and
        /// the local file as 42\Local-Settings-42.config.
        /// </summary>
        public long StoredInstallationID
        {
            get { return localSettings.StoredInstallationID; }
            set
            {
                localSettings.StoredInstallationID = value;
                globalSettings.LastInstallation = value.ToString();
                SaveAppSettings();
            }
        }

        /// <summary>
        /// Serialize passes the StoredPassword element name to the encryption helper each time the
        /// file is written.
        /// </summary>
        public String StoredPassword
        {
            get { return this.localSettings.StoredPassword ?? ""; }
            set
            {
                this.localSettings.StoredPassword = value;
                SaveAppSettings();
            }
        }


        public bool RebootMachineWhenShuttingDown
        {
            get { return this.localSettings.RebootMachineWhenShuttingDown; }
            set
            {
                this.localSettings.RebootMachineWhenShuttingDown = value;
                SaveAppSettings();
            }
        }

        public bool AutomaticShutdownEnabled
        {
            get { return this.localSettings.AutomaticShutdownEnabled; }
            set
            {
                this.localSettings.AutomaticShutdownEnabled = value;
                SaveAppSettings();
            }
        }

        /// <summary>
        /// IsConfigured, StartIOModule, StartupModule and StartInFullScreen save with
        /// skipExceptions, so a failed write is ignored here instead of reaching the caller.
        /// </summary>
        public bool IsConfigured
        {
            get { return this.localSettings.IsConfigured; }
            set
            {
                this.localSettings.IsConfigured = value;
                SaveAppSettings(true);
            }
        }

        public bool StartIOModule
        {
            get { return this.localSettings.StartIOModule; }
            set
            {
                this.localSettings.StartIOModule = value;
                SaveAppSettings(true);
            }
        }

        public Guid TerminalID
        {
            get
            {
                var tid = localSettings.TerminalID.ToString();
                if (tid == "")
                {
                    return Guid.Empty;
                }
                return new Guid(tid);
            }
            set
            {
                localSettings.TerminalID = value;
                SaveAppSettings();
            }
        }

        public string StartupModule
        {
            get { return this.localSettings.StartupModule; }
            set
            {
                this.localSettings.StartupModule = value;
                SaveAppSettings(true);
            }
        }

        public bool StartInFullScreen
        {
            get { return this.localSettings.StartInFullScreen; }
            set
            {
                this.localSettings.StartInFullScreen = value;
                SaveAppSettings(true);
            }
        }

        public bool DisableConfirmExit
        {
            get { return this.localSettings.DisableConfirmExit; }
            set
            {
                this.localSettings.DisableConfirmExit = value;
                SaveAppSettings();
            }
        }

        public string SelectedLocalDbPath
        {
            get { return this.localSettings.SelectedLocalDbPath; }
            set
            {
                this.localSettings.SelectedLocalDbPath = value;
                SaveAppSettings();
            }
        }

        public bool DisableVersionCheck
        {
            get { return this.globalSettings.DisableVersionCheck; }
            set
            {
                this.globalSettings.DisableVersionCheck = value;
                SaveAppSettings();
            }
        }

        public bool AutomaticLogin
        {
            get { return this.localSettings.AutomaticLogin; }
            set
            {
                this.localSettings.AutomaticLogin = value;
                SaveAppSettings();
            }
        }

        public bool EnableSSOLogin
        {
            get { return this.localSettings.EnableSSOLogin; }
            set
            {
                this.localSettings.EnableSSOLogin = value;
                SaveAppSettings();
            }
        }

        /// <summary>
        /// Reads and writes go straight to the key-value store opened from the Local-Variables
        /// file; this class adds no locking or saving around them.
        /// </summary>
        public string this[string key]
        {
            get
            {
                return keyValueStore[key];
            }
            set
            {
                keyValueStore[key] = value;
            }
        }
    }
}
