using System;
using System.IO;
using System.Reflection;

namespace Library.Utils
{
    /// <summary>
    /// Where the running program stands: its executable (started again after an update) and, when
    /// the process may write there (an administrator's run), its folder as the base of the logs.
    /// </summary>
    public static class VersionHelper
    {
        public static string GetCurrentRSPath()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
        }

        /// <summary>
        /// The program's folder, or "" when the process can't write in it.
        /// </summary>
        public static string GetLogBaseDirectory()
        {
            var dir = Path.GetDirectoryName(GetCurrentRSPath());
            try
            {
                var probe = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return dir;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
