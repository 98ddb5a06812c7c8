/*
 * Hosts scripts with the resource-aware layer, created once per host, so module loading tries
 * environment script items first.
 */
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace ALNEVIO.RSProduction.Framework.Scripting
{
    internal class ResourceAwareScriptHost : ScriptHost
    {
        public override PlatformAdaptationLayer PlatformAdaptationLayer { get => _layer; }
        private readonly PlatformAdaptationLayer _layer = new ResourceAwarePlatformAdaptationLayer();
    }
}
