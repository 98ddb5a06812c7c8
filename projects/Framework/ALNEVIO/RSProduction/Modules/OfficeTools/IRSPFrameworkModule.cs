using System;

namespace ALNEVIO.RSProduction.Modules.OfficeTools
{
    /// <summary>
    /// The framework's start-up module (RSPFrameworkModule): registers the framework types in the
    /// container, then boots the user-dependent services once a user has logged in.
    /// </summary>
    public interface IRSPFrameworkModule
    {
        void RegisterModuleTypes();

        void BootFramework(Guid userGuid);
    }
}
