/*
 * Loads plug-in assemblies from folders under the application directory and builds one running
 * setup for each installation. The constructor uses reflection over DLLs to find a system manager,
 * a data repository and the IComponent types, then passes these templates to
 * InitializeInstallations. For each installation ID the system manager reports,
 * InitializeInstallation clones the templates and lets the cloned manager initialize the
 * components. It then wires the sync client, user manager and server client together and keeps the
 * cloned repository in ActiveDataRepositorys. The static CurrentRSProductionSystem must be set
 * before any loading, because the loaders' error handlers log through it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Component.RSSystemComponent
{
    public class RSProductionSystem
    {
        public bool ReadConsolMessages { get; set; } = false;
        /// <summary>
        /// Points at the most recently constructed instance; the catch blocks in both loaders reach
        /// the system manager's log through it.
        /// </summary>
        public static RSProductionSystem CurrentRSProductionSystem { get; set; }
        public string CurrentDirectory = "";
        /// <summary>
        /// Template components from both plug-in folders; installations work on clones, not on
        /// these instances.
        /// </summary>
        List<Library.Data.IComponent> AvailableComponents;

        /// <summary>
        /// Holds one cloned repository for each installation set up by the latest
        /// InitializeInstallations call.
        /// </summary>
        private List<Library.Data.IDataRepository> ActiveDataRepositorys = new List<Library.Data.IDataRepository>();
        private Library.Data.ISystemManager SystemManager;
        private Library.Data.IDataRepository DataRepository;

        public RSProductionSystem(string ApplicationDirectory, bool readConsolMessages = false)
        {
            readConsolMessages = true;
            ReadConsolMessages = readConsolMessages;
            // Set before any assembly is loaded, because the loaders log failures through this
            // reference; while SystemManager itself is being loaded it is still null, so
            // GetAssembly reaches it with ?. there.
            CurrentRSProductionSystem = this;
            this.CurrentDirectory = ApplicationDirectory;
            SystemManager = (Library.Data.ISystemManager)GetAssembly(typeof(Library.Data.ISystemManager), "SystemManager");
            DataRepository = (Library.Data.IDataRepository)GetAssembly(typeof(Library.Data.IDataRepository), "DataRepository");

            AvailableComponents = GetAvailableComponents("\\Components\\");
            AvailableComponents.AddRange(GetAvailableComponents("..\\..\\CustomComponents\\"));

            // If any one of the three is absent, construction aborts with this one exception, even
            // when only the repository or the components are missing.
            if (SystemManager != null && DataRepository != null && AvailableComponents.Count > 0)
            {
                InitializeInstallations();
            }
            else
            {
                throw new NoNullAllowedException("No Systemmanager found in " + ApplicationDirectory);
            }
        }

        public void InitializeInstallations()
        {
            // Reset first, so calling this again replaces the repositories from an earlier run
            // instead of appending to them.
            ActiveDataRepositorys = new List<Library.Data.IDataRepository>();
            var availableInstallations = SystemManager.GetAllAvailableInstallationID(this.CurrentDirectory);
            foreach (long id in availableInstallations)
            {
                Library.Data.ServerMessage.SendMessage(nameof(RSProductionSystem), "Initializing installation ", id);
                InitializeInstallation(id);
            }
            // Checked only after the loop; with zero IDs the list stays empty and the exception
            // names the directory that was searched.
            if (availableInstallations.Count == 0)
            {
                throw new NoNullAllowedException("No Installations found in " + this.CurrentDirectory);
            }
        }

        private void InitializeInstallation(long installationID)
        {
            // Works on clones so the loaded templates are not themselves initialized for a
            // particular installation.
            Library.Data.ISystemManager CurrentSystemManager = SystemManager.Clone();
            List<Library.Data.IComponent> CurrentAvailableComponents = AvailableComponents.Select(x => x.Clone()).ToList();
            Library.Data.IDataRepository CurrentDataRepository = DataRepository.Clone();

            // The manager is given its repository before Initialize and InitializeComponents are
            // called on it.
            CurrentSystemManager.DataRepository = CurrentDataRepository;
            CurrentSystemManager.Initialize(this.CurrentDirectory, installationID);

            List<Library.Data.IComponent> InitializedComp = CurrentSystemManager.InitializeComponents(CurrentAvailableComponents);

            // Only the first component matching each role is used; later matches are ignored.
            Library.Data.Interfaces.ISyncClient currentsyncClient = InitializedComp.FirstOrDefault(x => x is Library.Data.Interfaces.ISyncClient) as Library.Data.Interfaces.ISyncClient;
            Library.Data.Interfaces.IServerClient serverClient = InitializedComp.FirstOrDefault(x => x is Library.Data.Interfaces.IServerClient) as Library.Data.Interfaces.IServerClient;
            Library.Data.IUserManager userManager = InitializedComp.FirstOrDefault(x => x is Library.Data.IUserManager) as Library.Data.IUserManager;
            if (userManager != null)
            {
                // Without a sync client, a loaded user manager is not attached anywhere here.
                if (currentsyncClient != null) currentsyncClient.UserManager = userManager;
            }
            else
                SystemManager?.Log?.Information("No UserManager loaded", nameof(InitializeInstallation));

            CurrentDataRepository.InitializeDataRepository(CurrentSystemManager, InitializedComp, installationID);

            // A null sync client reaches Initialize as null; a sync client that is not an
            // IDataStore makes this cast throw InvalidCastException.
            if (serverClient != null)
                serverClient.Initialize((DataRepositoryShared.Syncronization.IDataStore)currentsyncClient);
            else
                SystemManager?.Log?.Information("No ServerClient loaded", nameof(InitializeInstallation));

            // Added last, so an exception in any earlier step leaves this installation out of
            // ActiveDataRepositorys.
            ActiveDataRepositorys.Add(CurrentDataRepository);
        }

        /// <summary>
        /// Returns the first instance found in CurrentDirectory\p that implements the requested
        /// type, or null when there is none; a missing folder makes Directory.GetFiles throw out of
        /// this method.
        /// </summary>
        private object GetAssembly(Type type, string p)
        {
            List<Object> Components = new List<object>();

            string foldername = this.CurrentDirectory + "\\" + p + "\\";
            var allfiles = Directory.GetFiles(foldername, "*.dll");
            if (allfiles.FirstOrDefault() != null)
            {
                foreach (var currentFile in allfiles)
                {
                    try
                    {
                        var DLL = System.Reflection.Assembly.LoadFile(currentFile);
                        // Only types assignable to the requested type are instantiated.
                        // The caller casts the result.
                        var classlist = DLL.GetTypes().Where(t => type.IsAssignableFrom(t)).ToArray();
                        foreach (var classfile in classlist)
                        {
                            try
                            {
                                object dllinstance = DLL.CreateInstance(classfile.FullName);
                                // Only these two interfaces are collected; an instance
                                // implementing both is added twice, which leaves the
                                // FirstOrDefault result unchanged.
                                if (dllinstance is Library.Data.ISystemManager)
                                {
                                    Components.Add(dllinstance);
                                }
                                if (dllinstance is Library.Data.IDataRepository)
                                {
                                    Components.Add(dllinstance);
                                }
                            }
                            catch { }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A DLL that cannot be loaded or inspected is logged and skipped, and the
                        // scan continues with the next file.
                        CurrentRSProductionSystem.SystemManager?.Log?.Debug(ex.Message, nameof(RSProductionSystem));
                    }
                }
            }
            return Components.FirstOrDefault();
        }

        /// <summary>
        /// Instantiates each IComponent type found in the folder's DLLs; a missing folder or a
        /// failing file is logged, and whatever was collected so far, possibly nothing, is
        /// returned.
        /// </summary>
        private List<Library.Data.IComponent> GetAvailableComponents(string folder)
        {
            List<Library.Data.IComponent> availableComponents = new List<Library.Data.IComponent>();
            string foldername = Path.Combine(this.CurrentDirectory + folder);
            try
            {
                var allfiles = Directory.GetFiles(foldername, "*.dll");
                if (allfiles.FirstOrDefault() != null)
                {
                    foreach (var currentFile in allfiles)
                    {
                        try
                        {
                            var DLL = System.Reflection.Assembly.LoadFile(currentFile);
                            var classlist = DLL.GetTypes().Where(t => typeof(Library.Data.IComponent).IsAssignableFrom(t)).ToArray();

                            foreach (var classfile in classlist)
                            {
                                try
                                {
                                    var component = DLL.CreateInstance(classfile.FullName) as Library.Data.IComponent;
                                    // Types that throw while being created are dropped silently by
                                    // the catch below, so one bad type does not stop the others in
                                    // the same DLL.
                                    if (component != null) availableComponents.Add(component);
                                }
                                catch (Exception) { };
                            }
                        }
                        catch (Exception ex)
                        {
                            CurrentRSProductionSystem.SystemManager.Log.Debug(ex.Message, nameof(RSProductionSystem));
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                CurrentRSProductionSystem.SystemManager.Log.Debug(ex.Message, nameof(RSProductionSystem));
            }

            return availableComponents;
        }
    }
}
