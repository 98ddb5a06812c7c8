using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Library.Reports.ViewModel.Report;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// Main Grid Report ViewModel. Contains main layout of Filters and Reports, and collects all INPUT into FILTER's ability to searchData methods.
    /// </summary>
    public partial class GridReportViewModel : ViewModelBase, IGridReportViewModel
    {
        /// <summary>
        /// Loads report. Uses the settings stored in the report item to load the report view, filters it, and builds all layouts
        /// contained within the report view.
        /// </summary>
        private void LoadReportView(dynamic reportItem)
        {
            this._reportItem = reportItem;
            
            _layoutSettingsString = reportItem.ReportTemplate.Settings;
            // Must run before the settings loop below, which looks filters up in _filters.
            BuildFilters(reportItem.ReportTemplate);

            foreach(dynamic setting in reportItem.FilterSettings)
            {
                //Maps filter settings to their corresponding filters.
                FilterViewModelBase filter = _filters.FirstOrDefault(x => x.BackendInstance == setting.ReportFilter);
                // A stored setting whose ReportFilter matches no built filter is skipped without
                // notice. If several filters share the same instance, only the first one gets the
                // setting.
                if (filter != null)
                {
                    filter.ParseSettings(setting.Settings, true);
                }
            }
            
            // Canvases that already have a filter keep it. Only unattached ones are matched by
            // signature, and one with no matching tree stays null.
            foreach(ReportCollectionCanvasViewModel canvas in reportCollectionCanvases)
            {
                //Need to find the corresponding IFilter instance for this ReportCollectionCanvas
                if(canvas.AttachedFilter == null)
                {
                    canvas.AttachedFilter =_filters.FirstOrDefault(x => x is ReportCollectionTreeViewModel && x.Signature == canvas.AttachedFilterSignature) as ReportCollectionTreeViewModel;
                }
            }

            // Each load replaces these commands with new instances.
            this.SavePage = new RelayCommand(() => ShowSavePage());
            this.Configure = new RelayCommand(() => ShowConfigurePage());
            this.SaveCurrentCommand = new RelayCommand(() => SaveCurrentReport());
            this.SaveAsCommand = new RelayCommand(() => SavePageAs());
            // BackgroundColor is resolved at runtime through dynamic, so a value that is not a
            // Color fails here rather than at compile time.
            this.BackgroundColor = new System.Windows.Media.SolidColorBrush(reportItem.ReportTemplate.BackgroundColor);
        }


        /// <summary>
        /// Helper to configure a report.
        /// </summary>
        public void ShowConfigurePage()
        {
            EditMenuItemViewModel vm = _container.Resolve<EditMenuItemViewModel>(
                new ParameterOverride("menu", this.reportMenu),
                new ParameterOverride("createMenu", false));
            _windowController.ShowViewPopup(vm, true, reportMenu.Caption, this.EditMenuCallback);
        }

        /// <summary>
        /// Helper to save current report
        /// </summary>
        public void ShowSavePage()
        {
            List<FilterViewModelBase> filters = GetSaveFilters();
            // The save filters are gathered even when no window controller exists, and then no
            // popup is shown.
            if (_windowController != null)
            {
                _windowController.ShowViewPopup(_container.Resolve<ReportSavePageViewModel>(new ParameterOverride("reportTemplate", this._reportItem.ReportTemplate), new ParameterOverride("filters", filters), new ParameterOverride("baseReportView", this._reportItem)), false, _environment.GetLanguageString("OT_REPORTSAVEPAGE_TITLE"), null, null, "/RSPResource;component/Images/Icons/floppy_disk_blue.png");
            }
        }
    }
}
