using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Client.Model.Unit;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Domain.Shared;
using ALNEVIO.RSProduction.Framework.Client.Model.Production;
using ALNEVIO.RSProduction.Framework.Client.Model.Shared;
using ALNEVIO.RSProduction.Framework.Client.Model.ShiftCalendar;
using ALNEVIO.RSProduction.Framework.Client.Model.ConfigurationSchedule;

namespace Library.Reports.Service
{
    public partial class SpeedLossCalculator
    {
        /// <summary>
        /// Takes no arguments and sets no state, so creating an instance has no side effects here.
        /// </summary>
        public SpeedLossCalculator()
        {
        }
    }
}
