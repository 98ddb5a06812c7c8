using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Library.Data.Classes.System;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace Library.Data
{
    // Classes that manage system
    public interface ISystemManager
    {
        /// <summary>
        /// Must be called before components are initialised, since it sets the base directory and
        /// the installation ID.
        /// </summary>
        void Initialize(string baseDirectory, long installationID);

        //Initializes the given components
        List<IComponent> InitializeComponents(List<IComponent> component);

        //Returns the configuration
        SystemConfiguration GetSystemConfiguration();

        //Sets the configuration
        void SetSystemConfiguration(SystemConfiguration configuration);

        //Returns all available components
        List<IComponent> GetAvailableComponents();
     
        //Returns all available installations
        List<long> GetAllAvailableInstallationID(string baseDirectory);
        
        //Returns the base directory
        string GetBaseDirectory();

        //Cloning
        ISystemManager Clone();

        #region Members
        ILog Log { get; }
        dynamic ServerClient { get; }

        /// <summary>
        /// These members can be set, so components may be swapped at runtime.
        /// </summary>
        IDataRepository DataRepository { get; set; }

        //Holds the usermanager
        IUserManager UserManager { get; set; }

        //Holds a list of datamanagers
        List<IDataManager> DataManagers { get; set; }

        //Holds the default datamanager
        IDataManager DefaultDataManager { get; set; }

        //Holds the prefered plugin manager
        IDataManager PreferedPluginManager { get; set; }

        //Container for staying synced with upper level of unity dependency
        IUnityContainer Container { get; }
        #endregion
    }
}
