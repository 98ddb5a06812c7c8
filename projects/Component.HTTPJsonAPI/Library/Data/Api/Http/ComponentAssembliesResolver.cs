using System.Collections.Generic;
using System.Reflection;
using System.Web.Http.Dispatcher;

namespace Library.Data.Api.Http
{
    /// <summary>
    /// Hands Web API only the assembly that holds the API's controllers, so it does not scan every
    /// loaded assembly (under Mono, types of the framework with WPF-typed fields fail to load).
    /// </summary>
    public class ComponentAssembliesResolver : IAssembliesResolver
    {
        public ICollection<Assembly> GetAssemblies()
        {
            return new[] { typeof(ComponentAssembliesResolver).Assembly };
        }
    }
}
