/*
 * Lets a running workflow reach the agent instance, its settings and the working and temporary
 * directories copied from those settings. It also reads install details from the current user's
 * registry under Software, where chained OpenSubKey calls turn a missing key into a
 * NullReferenceException.
 */
using PriroRia.Services;
using Microsoft.Win32;
using PriroRia.Data;

namespace PriroRia.Services
{
    public class ButlerContext
    {
        /// <summary>
        /// Gets registry key under current user's software
        /// </summary>
        static RegistryKey GetGSRegistryKey(bool writable = false)
        {            
            return Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Good Solutions AB", writable);
        }

        static RegistryKey GetButlerRegistryKey()
        {
            return GetGSRegistryKey().OpenSubKey("RS Butler");
        }

        static string GetButlerPath()
        {
            // Read again from the registry on every CurrentButlerPath access; a non-string value
            // makes the cast throw.
            return (string)GetButlerRegistryKey().GetValue("currentexepath");
        }

        static bool IsButlerInstalled()
        {
            try
            {
                // Any failure, such as a missing key or a value that is not a boxed int, is
                // swallowed and reported as not installed.
                return (int)GetButlerRegistryKey().GetValue("installed") == 1;
            }
            catch { }
            return false;
        }

        public string CurrentButlerPath
        {
            get
            {
                return GetButlerPath();
            }
        }

        public string WorkingDirectory { get; } = "";
        public string TempDirectory { get; } = "";
        string _currentButtlerPath = "";
        public RSButler ButlerInstance { get; }
        public IButlerSettings ButlerSettings { get; }

        public ButlerContext(RSButler butlerInstance, IButlerSettings butlerSettings)
        {
            WorkingDirectory = butlerSettings.WorkingDirectory;
            TempDirectory = butlerSettings.TempDirectory;
            ButlerInstance = butlerInstance;
            ButlerSettings = butlerSettings;
        }
    }
}
