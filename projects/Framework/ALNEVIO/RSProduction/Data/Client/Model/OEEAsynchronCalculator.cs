/*
 * Keeps one prepared production data item for an OEE calculation, with fields for a worker thread
 * and a callback that receives the calculated result and this calculator.
 */
using System;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class OEEAsynchronCalculator
    {
        private PreparedProductionDataItem ProductionData;
        private System.Threading.Thread WorkingThread;

        private System.Action<CalculatedOEEDataItem, OEEAsynchronCalculator> finishedAction;

        /// <summary>
        /// Static, so one value is shared by every calculator instance.
        /// </summary>
        public static double TimeSpentCalculatingIntervals;

        public OEEAsynchronCalculator(PreparedProductionDataItem data)
        {
            this.ProductionData = data;
        }
    }
}
