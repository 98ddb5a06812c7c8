using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.Data;

namespace Component
{
    /// <summary>
    /// Base of the integration components: a component that hands the items of outside systems
    /// over to the server (GetAllItemsOfType, with their types from GetAllTypes) and takes the
    /// entities saved on the server back out (SaveObjects).
    /// </summary>
    public abstract class RSIntegrationManager : IComponent
    {
        protected ILog _log;

        public abstract Guid ComponentId { get; }
        public abstract string ComponentCaption { get; }
        public abstract string ComponentDescription { get; }

        public abstract IComponent Clone();
        public abstract List<ComponentSetting> GetDefaultComponentSettings();

        public virtual void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long installationID)
        {
            _log = system.Log;
        }

        public abstract List<object> GetAllItemsOfType(List<Guid> TypeGuids);
        public abstract List<Type> GetAllTypes();
        public abstract void SaveObjects(List<object> InstancesToSave);
    }
}
