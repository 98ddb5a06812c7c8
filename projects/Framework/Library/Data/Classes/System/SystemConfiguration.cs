using System;
using System.Collections.Generic;

using Library.Data.Classes.System;

namespace Library.Data.Classes.System
{
    //A class to hold a specific version of the settings for the application
    public class SystemConfiguration
    {
        //Defines this installationsID
        public long InstallationID { get; set; }

        //Default cachemanager used
        public Guid CacheManager { get; set; }

        //Default usermanager used
        public Guid UserManager { get; set; }

        //Default datastore used
        public Guid DataStore { get; set; }

        //Default DataManager used
        public Guid DefaultDataManager { get; set; }

        //Default Pluginmanager used
        public Guid PreferedPluginManager { get; set; }

        //Datamanagers used in the system
        public List<Guid> DataManagers { get; set; }

        //Pluginmanagers used in the system
        public List<Guid> PluginManagers { get; set; }

        //Settings for the components
        public List<ComponentSetting> ComponentSettings { get; set; }
    }
}
