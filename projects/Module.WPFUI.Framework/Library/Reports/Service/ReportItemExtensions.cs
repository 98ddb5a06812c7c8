using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.Reports.Service
{
    /// <summary>
    /// The name a rendered report's images and Excel documents carry.
    /// </summary>
    public static class ReportItemExtensions
    {
        /// <summary>The report item's caption as the user sees it.</summary>
        public static string GetUIName(this IRSProxyItem report)
        {
            return report == null ? "" : report.Caption ?? report.ToString();
        }
    }
}
