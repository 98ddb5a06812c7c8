// Stand-in for Prism (Prism.Modularity): the module contract that the client's modules implement.
using System;
using System.Collections.Generic;

namespace Prism.Modularity
{
    /// <summary>A module of the client; the start calls Initialize once the container is ready.</summary>
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// Loads the client's modules by name: the start hands it each module's name and how the
    /// module is made; a module is initialised the first time it is loaded.
    /// </summary>
    public class ModuleManager
    {
        private readonly IDictionary<string, Func<IModule>> modules;
        private readonly HashSet<string> loaded = new HashSet<string>();

        public ModuleManager(IDictionary<string, Func<IModule>> modules)
        {
            this.modules = modules;
        }

        public void LoadModule(string moduleName)
        {
            if (!modules.ContainsKey(moduleName))
                throw new InvalidOperationException("The module " + moduleName + " is not in the client's modules.");
            if (loaded.Add(moduleName))
                modules[moduleName]().Initialize();
        }
    }
}
