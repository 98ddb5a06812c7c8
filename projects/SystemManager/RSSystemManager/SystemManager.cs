/*
 * Loads a per-installation SystemConfiguration from an XML file two folders above the base
 * directory and keeps it in memory. It writes the file back when it has to create a fresh
 * configuration or when new component defaults appear. Initialize must run before
 * InitializeComponents or SetSystemConfiguration, because both rely on the base directory,
 * installation ID and settings it stores. InitializeComponents merges each component's default
 * settings and picks the components the configuration names. It initializes them with this manager
 * and sorts them into the repository, user manager, data manager list and data store properties.
 */
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.Data;
using Library.Data.Classes.System;
using Microsoft.Practices.Unity;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace RSSystemManager
{
    public class SystemManager : ISystemManager
    {
        private SystemConfiguration currentSettings;
        private List<IComponent> availableComponents;
        private string baseDirectory;
        private long installationID;
        private XmlEncryptionHelper xmlEncryptionHelper;

        public SystemManager()
        {
            // Each instance gets its own container, with this manager's Log registered as the ILog
            // instance.
            this.Container = new UnityContainer();
            this.Log = new Log();
            this.Container.RegisterInstance<ILog>(Log);
            this.xmlEncryptionHelper = new XmlEncryptionHelper(this.Log);
        }

        public void Initialize(string baseDirectory, long installationID)
        {
            GlobalDiagnosticsContext.Set("installationIDLog", installationID);
            this.baseDirectory = baseDirectory;
            this.installationID = installationID;
            // The base directory is concatenated directly, so it needs a trailing separator. For
            // example, "C:\App\bin\" and ID 5 give
            // "C:\App\bin\..\..\InstallationConfiguration\5.config".
            string installationFileName = this.baseDirectory + @"..\..\InstallationConfiguration\" + this.installationID.ToString() + ".config";
            try
            {
                // The encrypted read is tried first. After it succeeds, EncryptXml is run on the
                // same file with the same arguments SetSystemConfiguration uses.
                this.currentSettings = (SystemConfiguration)this.xmlEncryptionHelper.ReadEncryptedXml(installationFileName, typeof(SystemConfiguration));
                this.xmlEncryptionHelper.EncryptXml(installationFileName,"Value", "ComponentSetting", "SettingName","Password");
            }
            catch
            {
                try
                {
                    // This fallback is reached if the encrypted read or the EncryptXml call
                    // throws. OpenOrCreate creates an empty file when none exists, and
                    // deserializing that empty file throws into the last fallback.
                    XmlSerializer serializer = new XmlSerializer(typeof(SystemConfiguration));
                    using (FileStream reader = new FileStream(installationFileName, FileMode.OpenOrCreate))
                    {
                        this.currentSettings = (SystemConfiguration)serializer.Deserialize(reader);
                    }
                }
                catch
                {
                    // As a last resort, an empty configuration for this installation is built and
                    // saved, so ComponentSettings is never null after Initialize.
                    this.currentSettings = new SystemConfiguration() { ComponentSettings = new List<ComponentSetting>(), InstallationID=installationID };
                    this.SetSystemConfiguration(this.currentSettings);
                }

            }
        }

        public ILog Log { get; }
        public dynamic ServerClient { get; private set; }

        public SystemConfiguration GetSystemConfiguration()
        {
            return this.currentSettings;
        }

        public List<IComponent> InitializeComponents(List<IComponent> components)
        {
            this.availableComponents = components;
            //Check if there were any settings incertion and save the new settings in use!!!
            var newDefaultSettings = components.SelectMany(x => x.GetDefaultComponentSettings()).ToList();
            // Join keeps the defaults whose Id is already saved, and Except leaves the rest. For
            // example, defaults A, B, C with only A saved gives newSettings B and C, which are
            // appended and written out. The saved value for A is kept and not overwritten.
            var oldSettings = newDefaultSettings.Join(this.currentSettings.ComponentSettings, c => c.Id, n => n.Id, (c, n) => c).ToList();
            var newSettings = newDefaultSettings.Except(oldSettings).ToList();
            if (newSettings.Count() > 0)
            {
                this.currentSettings.ComponentSettings.AddRange(newSettings);
                this.SetSystemConfiguration(this.currentSettings);
            }

            //Get all the components that have to be loaded for the specified configuration
            List<Guid> componentsToLoad = new List<Guid>(this.currentSettings.DataManagers);
            // Optional roles are added only when set, while the ServerClient component ID is
            // always requested.
            if (this.currentSettings.PluginManagers != null) componentsToLoad.AddRange(this.currentSettings.PluginManagers);
            if (this.currentSettings.CacheManager != null) componentsToLoad.Add(this.currentSettings.CacheManager);
            if(this.currentSettings.UserManager != null) componentsToLoad.Add(this.currentSettings.UserManager);
            if(this.currentSettings.DataStore != null) componentsToLoad.Add(this.currentSettings.DataStore);
            componentsToLoad.Add(new Guid("66ded596-fcee-4762-9258-09769d567a99")); //ServerClient Component

            // Only components passed in whose ComponentId was requested are kept, in the order of
            // the argument list rather than the configuration.
            List<IComponent> componentsToBeLoaded = components.Where(x => componentsToLoad.Any(y => y == x.ComponentId)).ToList();

            this.DataManagers = new List<IDataManager>();
            foreach (IComponent component in componentsToBeLoaded)
            {
                ServerMessage.SendMessage(component.ComponentCaption, "Initializing", this.installationID);
                // Each component receives this manager and the full settings list, not only its
                // own entries.
                component.InitializeComponent(this, this.currentSettings.ComponentSettings, this.installationID);
                // This is an else-if chain, so a component implementing several interfaces is
                // stored under the first matching role only. A later repository, user manager or
                // data store replaces an earlier one.
                if (component is IDataRepository repo)
                {
                    this.DataRepository = repo;
                }
                else if(component is IUserManager userManager)
                {
                    this.UserManager = userManager;
                }
                else if (component is IDataManager dataManager)
                {
                    this.DataManagers.Add(dataManager);
                }
                else if (component is DataRepositoryShared.Syncronization.IDataStore dataStore)
                {
                    this.DataStore = dataStore;
                }
            }

            // Both are looked up only among loaded data managers, so each stays null if its
            // configured ID is not one of them.
            this.DefaultDataManager = this.DataManagers.FirstOrDefault(x => x.ComponentId == this.currentSettings.DefaultDataManager);
            this.PreferedPluginManager = this.DataManagers.FirstOrDefault(x => x.ComponentId == this.currentSettings.PreferedPluginManager);
            // ServerClient is dynamic and is null when the component with this ID was not passed
            // in.
            this.ServerClient = componentsToBeLoaded.FirstOrDefault(x => x.ComponentId == new Guid("66ded596-fcee-4762-9258-09769d567a99"));
            return componentsToBeLoaded;
        }

        public IDataRepository DataRepository { get; set; }
        public IUserManager UserManager { get; set; }
        public List<IDataManager> DataManagers { get; set; }
        public IDataManager DefaultDataManager { get; set; }
        public IDataManager PreferedPluginManager { get; set; }
        public DataRepositoryShared.Syncronization.IDataStore DataStore { get; set; }

        public List<IComponent> GetAvailableComponents()
        {
            return this.availableComponents;
        }

        public void SetSystemConfiguration(SystemConfiguration configuration)
        {
            string installationFileName = this.baseDirectory + @"..\..\InstallationConfiguration\" + this.installationID.ToString() + ".config";
            try
            {
                // FileMode.Create truncates the file before writing. Serialization errors are
                // swallowed, and the finally block still runs the encryption pass on whatever was
                // written.
                using (FileStream writer = new FileStream(installationFileName, FileMode.Create))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SystemConfiguration));
                    // Serializes the configuration passed in; calls from this class pass
                    // currentSettings.
                    serializer.Serialize(writer, configuration);
                }
            }
            catch
            {
            }
            finally
            {
                this.xmlEncryptionHelper.EncryptXml(installationFileName, "Value", "ComponentSetting", "SettingName", "Password");
            }
        }

        public List<long> GetAllAvailableInstallationID(string baseDirectory)
        {
            List<long> availableInstallations = new List<long>();
            // This uses the directory passed as an argument, not the one stored by Initialize.
            var fileNames = Directory.GetFiles(baseDirectory + @"..\..\InstallationConfiguration\", "*.config").ToList();
            List<string> fileIDs = fileNames.Select(x => x.Replace(".config", "")).ToList();
            long id = 0;
            foreach (string fileID in fileIDs)
            {
                id = 0;
                // ".config" is removed before taking the file name. For example, "...\12.config"
                // yields 12, while a non-numeric name such as "test.config" is skipped.
                if (long.TryParse(Path.GetFileName(fileID), out id))
                {
                    availableInstallations.Add(id);
                }
            }
            return availableInstallations;
        }

        public ISystemManager Clone()
        {
            // Clone copies no state: the result has a new container and log, and needs its own
            // Initialize call.
            return new SystemManager();
        }

        public string GetBaseDirectory()
        {
            return this.baseDirectory;
        }

        public IUnityContainer Container { get; }
    }
}
