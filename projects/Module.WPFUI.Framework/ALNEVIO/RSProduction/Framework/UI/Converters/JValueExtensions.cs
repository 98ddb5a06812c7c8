using Newtonsoft.Json.Linq;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public static class JValueExtensions
    {
        /// <summary>
        /// The .NET value a JSON value holds (string, long, double, bool, DateTime, Guid …; null
        /// for a JSON null), so a binding shows it as that value rather than as JSON text.
        /// </summary>
        public static object ToNet(this JValue value)
        {
            return value.Value;
        }
    }
}
