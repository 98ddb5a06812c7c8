/*
 * Picks a display name for a stop: its category name if it has one, otherwise a label for micro
 * stops or uncategorized stops.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class StopDataFilterViewModel : FilterViewModelBase
    {
        #region Private Helpers

        /// <summary>
        /// Because stop is dynamic, Category and IsMicroStop are resolved at runtime.
        /// </summary>
        private string GetStopName(dynamic stop)
        {
            string stopName = "";
            // A category wins over the micro-stop flag, so a categorized micro stop shows its
            // category name.
            if (stop.Category != null)
            {
                stopName = stop.Category.Name;
            }
            else
            if (stop.IsMicroStop)
            {
                stopName = _locMicroStops;
            }
            else
            {
                stopName = _locUncategorizedStops;
            }
            return stopName;
        }


        #endregion //Private Helpers
    }
}
