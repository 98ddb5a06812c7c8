namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// Limits of the production data the client reads.
    /// </summary>
    public static class ProductionDataItem
    {
        /// <summary>
        /// Longest cycle looked for, in seconds: cycle searches start this far before their window.
        /// </summary>
        public const double MaxCycleTime = 3600;
    }
}
