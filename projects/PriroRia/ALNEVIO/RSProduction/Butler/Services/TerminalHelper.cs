using ALNEVIO.RSProduction.Framework.Infrastructure;
using System.Runtime.InteropServices;

namespace ALNEVIO.RSProduction.Butler.Services
{
    /// <summary>
    /// Treats a user as logged in only when a session is attached to the physical console.
    /// </summary>
    public class TerminalHelper
    {
        [DllImport("kernel32.dll")]
        private static extern int WTSGetActiveConsoleSessionId();

        public static bool IsLoggedIn(ILog log)
        {
            if (GetActiveConsoleSessionId() != null)
            {
                return true;
            }
            log.Information("No user logged in", "IsLoggedIn");
            return false;
        }

        private static int? GetActiveConsoleSessionId()
        {
            // The API returns 0xFFFFFFFF when no session is attached, which reads as -1 through
            // this int signature.
            int sessionId = WTSGetActiveConsoleSessionId();
            if (sessionId != -1)
            {
                return sessionId;
            }
            //Cannot simply return current session Id - could be run under context of another user (e.g. local system)!
            return null;
        }
    }
}
