/*
 * Releases the screens filter view model's cached filters and continuous GUI tasks. GUI tasks are
 * unregistered first, then each filter cache goes to ReportService.DisposeFilters, each filter is
 * disposed itself, and finally the caches are emptied.
 */
using System;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Library.Reports.Service;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ScreensViewModel : FilterViewModelBase
    {
        private void DisposeFilters()
        {
            // Stops the GUI tasks before any filter is disposed.
            UnregisterGuiTasks();
            ReportService.DisposeFilters(cachedIntervalFilter.ToList<object>());
            ReportService.DisposeFilters(cachedDimensionFilter.ToList<object>());
            ReportService.DisposeFilters(cachedFormsFilter.ToList<object>());

            foreach (var filter in cachedDimensionFilter)
            {
                filter.Dispose();
            }

            foreach (var filter in cachedIntervalFilter)
            {
                filter.Dispose();
            }

            foreach (var filter in cachedFormsFilter)
            {
                filter.Dispose();
            }

            // Each value holds several filter lists, and each list is handled the same way as the
            // flat caches above.
            foreach (var filterList in cachedFilters.Values)
            {
                foreach (var localList in filterList)
                {

                    ReportService.DisposeFilters(localList.ToList<object>());

                    foreach (var filter in localList)
                        filter.Dispose();
                }
            }

            // Clearing happens only after all caches have been enumerated and disposed.
            cachedFilters.Clear();
            cachedIntervalFilter.Clear();
            cachedFormsFilter.Clear();
            cachedDimensionFilter.Clear();
        }

        private void UnregisterGuiTasks()
        {
            // Guid.Empty means no main screen updater is registered, so there is nothing to
            // unregister.
            if (mainScreenUpdater != Guid.Empty)
                EventDispatcher.UnregisterContinuousGuiTask(mainScreenUpdater, true);

            foreach (var taskId in registeredGuiTasks.Keys)
            {
                EventDispatcher.UnregisterContinuousGuiTask(taskId, true);
            }
            // Cleared once, after every key has been unregistered, rather than inside the loop
            // over those keys.
            registeredGuiTasks.Clear();
        }
    }
}
