/*
 * Chooses the folder that logs live under by trying sources in order: the version helper, then the
 * settings store's current data directory, then its application directory. Exceptions from the
 * first two sources are swallowed, so the next source is tried. GetLogDirectory appends a "logs"
 * subfolder to whatever folder is chosen.
 */
using ALNEVIO.RSProduction.Framework.UI.Data;
using System;
using System.IO;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public class LogService : ILogService
    {
        public string GetLogBaseDirectory(ILocalDataStore settings)
        {
            string dir = "";
            try
            {
                try
                {
                    //as Admin
                    try
                    {
                        dir = Library.Utils.VersionHelper.GetLogBaseDirectory();
                    }
                    catch { }

                    //no Admin
                    if (string.IsNullOrEmpty(dir))
                    {
                        dir = settings.GetCurrentDataDirectory();
                    }
                }
                catch { }

                if (string.IsNullOrEmpty(dir))
                {
                    dir = settings.GetApplicationDirectory();
                }
            }
            finally
            {
                // This check runs last, so a non-empty path from any earlier source is still
                // replaced by the local application data folder when that path doesn't exist.
                if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                {
                    dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }
            }

            return dir;
        }
        public string GetLogDirectory(ILocalDataStore settings)
        {
            return Path.Combine(GetLogBaseDirectory(settings), "logs");
        }
    }
}
