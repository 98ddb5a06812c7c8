using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace Component.AggregationModule
{
    /// <summary>
    /// The application the aggregation module's framework asks to prompt, close or restart (its
    /// data manager does so when the aggregation server's model can't be loaded). The module runs
    /// inside the server, which has no user to prompt and is not restarted for one component: each
    /// request is logged, and the module keeps waiting for the server client's model.
    /// </summary>
    public class AggregationApplication : IRSProductionApplication
    {
        private readonly ILog log;

        public AggregationApplication(ILog log)
        {
            this.log = log;
        }

        public void ShowMessagePrompt(string caption, string message)
        {
            log.Warning(caption + ": " + message, nameof(AggregationApplication));
        }

        public void CloseApplication(bool option)
        {
            log.Warning("The aggregation framework asked to close the application", nameof(AggregationApplication));
        }

        public void RestartApplication(bool option1, int seconds, bool option2, string argument1, string argument2, string argument3, string argument4, string argument5)
        {
            log.Warning("The aggregation framework asked to restart the application", nameof(AggregationApplication));
        }
    }
}
