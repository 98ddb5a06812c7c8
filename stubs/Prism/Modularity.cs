// Stand-in for Prism (Prism.Modularity): the module contract that the client's modules implement.
namespace Prism.Modularity
{
    /// <summary>A module of the client; the start calls Initialize once the container is ready.</summary>
    public interface IModule
    {
        void Initialize();
    }
}
