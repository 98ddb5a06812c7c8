using System;
using System.Net;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using NLog;
using NLog.Targets;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    /// <summary>
    /// NLog target "InfluxDB": writes each log event as a point of the measurement "log" to the
    /// InfluxDB write endpoint at Url (database Database), tagged with the installation, module and
    /// terminal that the program sets once it knows them. Failures go to Log, not to NLog.
    /// </summary>
    [Target("InfluxDB")]
    public class NLogInfluxDBTarget : TargetWithLayout
    {
        public static ILog Log { get; set; }

        public static string InstallationID { get; set; }

        public static string Module { get; set; }

        public static string TerminalID { get; set; }

        /// <summary>
        /// Takes the installation and terminal tags from the client's environment once its data has loaded.
        /// </summary>
        public static void SetGSEnvironment(ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment)
        {
            InstallationID = Convert.ToString(environment.Installation?.InstallationID);
            TerminalID = environment.TerminalID.ToString();
        }

        public string Url { get; set; }

        public string Database { get; set; } = "logs";

        protected override void Write(LogEventInfo logEvent)
        {
            if (string.IsNullOrEmpty(Url))
                return;
            var line = string.Format("log,installation={0},module={1},terminal={2},level={3} message=\"{4}\" {5}",
                Tag(InstallationID), Tag(Module), Tag(TerminalID), logEvent.Level.Name,
                Layout.Render(logEvent).Replace("\\", "\\\\").Replace("\"", "\\\""),
                (logEvent.TimeStamp.ToUniversalTime() - new DateTime(1970, 1, 1)).Ticks * 100);
            try
            {
                using (var client = new WebClient())
                {
                    client.UploadString(Url.TrimEnd('/') + "/write?db=" + Uri.EscapeDataString(Database), line);
                }
            }
            catch (Exception ex)
            {
                Log?.Warning("InfluxDB write failed: " + ex.Message, nameof(NLogInfluxDBTarget));
            }
        }

        private static string Tag(string value)
        {
            return string.IsNullOrEmpty(value) ? "none" : value.Replace(" ", "\\ ").Replace(",", "\\,").Replace("=", "\\=");
        }
    }
}
