using ALNEVIO.RSProduction.Modules.OfficeTools;
using Microsoft.Practices.Unity;

namespace Client
{
    public static partial class ClientContainer
    {
        /// <summary>The framework module registers the framework's types (data model, environment, events).</summary>
        static partial void InitializeFramework(IUnityContainer container)
        {
            new RSPFrameworkModule(container).Initialize();
        }
    }
}
