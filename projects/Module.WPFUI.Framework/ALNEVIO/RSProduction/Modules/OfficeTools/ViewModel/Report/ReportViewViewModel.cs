/*
 * Tracks whether any filter in the graph source has unsaved changes and gathers filters for a
 * save-page popup. An "IsDirty" change on a filter re-raises this view model's IsDirty, which is
 * recomputed on every read. PopupLauncher keeps each filter that is dirty or matches a report
 * filter setting, then resolves the save-page view model from the Unity container with the
 * template, those filters and the report item, and shows it. Owner and container are dereferenced
 * there, so both must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using System.Windows;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Report;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public partial class ReportViewViewModel : ReportEditorViewModel
    {
        #region Private Fields

        private IWindowController windowController;
        private dynamic reportItem;

        #endregion

        private void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Null args and other property names are ignored.
            if (e != null && e.PropertyName == "IsDirty")
                NotifyPropertyChangedGUI(() => IsDirty);
        }

        public bool IsDirty
        {
            get
            {
                // True once any filter is dirty, so an empty list gives false.
                return GraphSource.Items.Where(x => x.IsDirty).Count() > 0;
            }
        }

        public RelayCommand SavePage { get; set; }

        private sealed class PopupLauncher
        {
            public ReportViewViewModel Owner;
            public IUnityContainer container;

            internal void BuildAndShowPopup()
            {
                List<FilterViewModelBase> filters = new List<FilterViewModelBase>();
                foreach (FilterViewModelBase filter in Owner.GraphSource.Items)
                {
                    // Dirty filters are kept even with no matching setting; FilterSettings is
                    // bound at runtime and must be enumerable.
                    if (filter.IsDirty || ((IEnumerable<dynamic>)Owner.reportItem.FilterSettings).Any(s => new FilterMatcher { setting = s }.MatchesFilterSetting(filter)))
                        filters.Add(filter);
                }

                Owner.windowController.ShowViewPopup(
                    container.Resolve<ReportSavePageViewModel>(
                        new ParameterOverride("reportTemplate", Owner.internalTemplateItem),
                        new ParameterOverride("filters", filters),
                        new ParameterOverride("baseReportView", Owner.reportItem)),
                    false, "", null, null, null, 798, 598, true, null, false);
            }
        }

        private sealed class FilterMatcher
        {
            public dynamic setting;

            internal bool MatchesFilterSetting(FilterViewModelBase x)
            {
                // The comparison is bound at runtime against the setting's ReportFilter, and its
                // result is cast to bool.
                return (bool)(x.BackendInstance == setting.ReportFilter);
            }
        }
    }
}
