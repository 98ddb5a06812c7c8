/*
 * Saves a report view either by writing the current filters onto the selected page and closing the
 * popup, or by creating a report view linked to the report template (optionally holding the
 * current part), storing it, writing the filters onto it and setting MenuSuggestions.
 */
using System;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Library.DataRepositoryShared;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public partial class ReportSavePageViewModel : ViewModelBase
    {
        private void SaveExistingMenuAction()
        {
            dynamic reportViewReadonly = SelectedPage;

            // Without a selected page or a loaded template, nothing is saved and the popup stays
            // open.
            if (reportViewReadonly == null || _reportTemplate == null)
                return;

            SaveFilters(reportViewReadonly, _filters);

            PopupService?.CloseWindow();
        }

        private void SaveNewAction()
        {
            // Both a non-empty name and a loaded template are required, otherwise no view is
            // created.
            if (String.IsNullOrEmpty(NewPageName) || _reportTemplate == null)
                return;

            dynamic reportView = _model.CreateNew(RSEntityTypes.RSReportView);

            reportView.SetSingleReference((IRSProxyItem)_reportTemplate, "ReportTemplate");
            reportView.Name = NewPageName;

            if (CurrentPart != null)
            {
                reportView.Parts.Add(CurrentPart);
            }

            // The view is stored before its filters are written, so SaveFilters receives an
            // already saved item.
            _model.SaveNewItem(reportView);

            SaveFilters(reportView, _filters);

            MenuSuggestions = true;

            NotifyPropertyChangedGUI(() => MenuSuggestions);
        }

    }
}
