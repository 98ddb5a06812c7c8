namespace ALNEVIO.RSProduction.Utils
{
    public static class Build
    {
        // NOTE: must be edited every Debug / push
        public static string Timestamp = "2026-12-01  9:53:28,96".Substring(0, 16);
    }
}
