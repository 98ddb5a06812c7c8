/*
 * Contract for the butler's settings. Every value can be read and written, InstanceID may be null,
 * and Save is the only method; how values are stored is up to the implementation.
 */
using System;

namespace PriroRia.Data
{
    public interface IButlerSettings
    {
        int CheckForJobDelay { get; set; }

        string Installation { get; set; }

        Guid? InstanceID { get; set; }

        string JobServerUrl { get; set; }

        string ProxyAddress { get; set; }

        bool ProxyEnabled { get; set; }

        int ProxyPort { get; set; }

        string Settingspath { get; set; }

        string TempDirectory { get; set; }

        string TerminalType { get; set; }

        int TimeBetweenAliveMessages { get; set; }

        int TryConnectButlerDelay { get; set; }

        bool WatchdogIsActive { get; set; }

        string Version { get; set; }

        string WorkingDirectory { get; set; }

        string ButlerName {  get; set; }

        bool ForwardProxyCredentials { get; set; }
        
        void Save();
    }
}
