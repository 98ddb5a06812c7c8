/*
 * Contract for resolving the base log directory and the log directory, both from local settings.
 */
using ALNEVIO.RSProduction.Framework.UI.Data;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public interface ILogService
    {
        string GetLogBaseDirectory(ILocalDataStore settings);
        string GetLogDirectory(ILocalDataStore settings);
    }
}
