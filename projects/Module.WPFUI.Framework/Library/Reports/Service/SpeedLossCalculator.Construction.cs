/*
 * Declares the parameterless constructor of the partial SpeedLossCalculator class, which does no
 * initialization.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.Reports.Service
{
    public partial class SpeedLossCalculator
    {
        public SpeedLossCalculator()
        {
        }
    }
}
