/*
 * Writes a report view's filter state into the data model. Each live filter's serialized settings
 * go into an RSReportFilterSettings record: the view's existing record for that backend filter is
 * reused, or a new one is created. Each record is linked to CurrentPart when one is set, then
 * saved. Records from the selected page are merged in next, and the view is then given the current
 * part and template. The view is saved and remembered as last saved only when asked.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Library.DataProxy;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public partial class ReportSavePageViewModel : ViewModelBase
    {
        /// <summary>
        /// With saveReport false, the view is updated in memory but not saved, and _lastSavedView
        /// keeps its old value.
        /// </summary>
        void SaveFilters(dynamic reportView, List<FilterViewModelBase> filters, bool saveReport = true)
        {
            foreach (var filter in filters)
            {
                // A failure on one filter is caught so that the remaining filters are still
                // processed.
                try
                {
                    // Lookup is by the record's ReportFilter against the filter's BackendInstance;
                    // only the first match is updated.
                    var settings = (reportView.FilterSettings as IEnumerable<dynamic>).FirstOrDefault(x => x.ReportFilter == filter.BackendInstance);
                    if (settings == null)
                    {
                        settings = _model.CreateNew(RSEntityTypes.RSReportFilterSettings);
                        settings.ReportFilter = filter.BackendInstance;
                        settings.ReportView = reportView;
                        settings.Settings = filter.GetSettingsString();
                        if (CurrentPart != null)
                        {
                            settings.Parts.Add(CurrentPart);
                        }
                        // Adding the new record to the view lets the later page loop find it
                        // instead of creating a duplicate.
                        reportView.FilterSettings.Add(settings);
                        _model.Save(settings);
                    }
                    else
                    {
                        settings.Settings = filter.GetSettingsString();
                        if (CurrentPart != null)
                        {
                            settings.Parts.Add(CurrentPart);
                        }
                        _model.Save(settings);
                    }
                }
                catch
                {

                }
            }
            // This runs after the live filters, so a filter found in both keeps the value written
            // above.
            if (SelectedPage != null)
            {
                foreach (dynamic filter in SelectedPage.FilterSettings)
                {
                    var settings = (reportView.FilterSettings as IEnumerable<dynamic>).FirstOrDefault(x => x.ReportFilter == filter.ReportFilter);
                    if (settings == null)
                    {
                        settings = _model.CreateNew(RSEntityTypes.RSReportFilterSettings);
                        settings.ReportFilter = filter.ReportFilter;
                        settings.ReportView = reportView;
                        settings.Settings = filter.Settings;
                        reportView.FilterSettings.Add(settings);
                        if (CurrentPart != null)
                        {
                            settings.Parts.Add(CurrentPart);
                        }
                        _model.Save(settings);
                    }
                    else
                    {
                        // An existing record keeps its Settings; only the part link is added.
                        if (CurrentPart != null)
                        {
                            settings.Parts.Add(CurrentPart);
                        }
                        _model.Save(settings);
                    }
                }
            }
            if (CurrentPart != null)
            {
                reportView.Parts.Add(CurrentPart);
            }
            // The template is assigned even when the view is not saved here.
            reportView.ReportTemplate = _reportTemplate;
            if(saveReport)
            {
                _model.Save(reportView);
                _lastSavedView = reportView;
            }
        }
    }
}
