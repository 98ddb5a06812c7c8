/*
 * Plain data holder for manually entered produced, scrapped and reworked units and production
 * time, tied to a dynamically typed work time.
 */
namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public class WorkTimeManualData
    {
        public dynamic WorkTime { get; set; }
        public double ManualProducedUnits { get; set; }
        public double ManualScrappedUnits { get; set; }
        public double ManualReworkedUnits { get; set; }
        public double WorkTimeProductionTime { get; set; }

    }
}
