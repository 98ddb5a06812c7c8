/*
 * Tracks which grid report model has focus, in the main view or in a separate window, and keeps
 * event subscriptions and data sources in step with that focus. When focus moves, the old model is
 * unhooked, and the new model's external source filter is given the last source if its recorded
 * data stamp is stale. The new model is then hooked and recorded in _hookedElements, and
 * PrintableObjects is re-announced. SetCurrentTabSetting builds a semicolon-joined collection ID
 * path into CurrentContentPath. SetDisplayTypeOnRadTabControl maps a numeric display type to tab
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using SLPropertyGrid;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReportCollectionFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Acts only when _contentPath has an entry for the instance; otherwise CurrentContentPath
        /// is left as it was. Example: collection ID 5 with path entries 7 and 9 yields "5;7;9".
        /// </summary>
        private void SetCurrentTabSetting(CollectionInstance collInstance)
        {
            if (_contentPath.ContainsKey(collInstance))
            {
                // This is a text search over the whole stored path string, so any current path
                // already containing the ID text is kept unchanged.
                if (_currentContentPath.Contains(collInstance.Collection.ID.ToString()))
                {
                    return;
                }

                dynamic ids = collInstance.Collection.ID.ToString();

                foreach (var path in _contentPath[collInstance])
                {
                    ids += ";" + path.Collection.ID;
                }

                CurrentContentPath = ids;
                return;
            }
        }

        /// <summary>
        /// Marked as a filter setting and hidden from property grid browsing, so the path is
        /// carried with the filter settings rather than edited by users.
        /// </summary>
        [FilterSetting()]
        [Browsable(false)]
        public string CurrentContentPath
        {
            get { return _currentContentPath; }
            set
            {
                // Raises the change notification only on a real change, so assigning the same path
                // again is silent.
                if (_currentContentPath != value)
                {
                    _currentContentPath = value;
                    NotifyPropertyChanged(() => CurrentContentPath);
                }
            }
        }

        private void SetWindowFocusedModel(WindowModel window, GridReportViewModel model)
        {
            // Takes the first ExternalSourceViewModel among the model's filters, or null if there
            // is none.
            window.Input = (ExternalSourceViewModel)model.Filters.FirstOrDefault(x => x is ExternalSourceViewModel);
            if (window.Input != null)
            {
                Guid dataStamp = Guid.Empty;
                // The source is reassigned only when a stamp was recorded for this model and
                // differs from the current one. Models with no recorded stamp keep their source.
                // The stamp is then updated, so refocusing does not reassign again.
                if (_modelDataStamps.TryGetValue(model, out dataStamp) && dataStamp != _currentDataStamp)
                {
                    window.Input.Source = _lastSource;
                    _modelDataStamps[model] = _currentDataStamp;
                }


            }

            // The previous window model is detached before replacement: handler removed, busy
            // indicator cleared and tracking entry dropped.
            if (window.Model != null)
            {
                window.Model.PropertyChanged -= subreportPropertyChanged;
                window.Model.ShowBusyIndicatior = false;
                _hookedElements.Remove(window.Model);
            }
            window.Model = model;            
            if (window.Model != null)
            {
                window.Model.ShowBusyIndicatior = true;
                // The Contains check stops a second subscription when the model is already tracked
                // in _hookedElements.
                if (!_hookedElements.Contains(window.Model))
                {
                    window.Model.PropertyChanged += subreportPropertyChanged;
                    _hookedElements.Add(window.Model);
                }
            }

            NotifyPropertyChangedGUI(() => PrintableObjects);
        }

        private void SetMainFocusedModel(GridReportViewModel model)
        {
            // Does nothing if the same model is focused again.
            if (_currentModel != model)
            {
                // Unsubscribes the old destination first so it no longer triggers ExecuteFilter
                // after focus moves.
                if (_currentOutput != null)
                {
                    _currentOutput.FilteredSourceChanged -= _currentExternalModel_FilteredSourceChanged;
                }
                // Either lookup may yield null if the model has no filter of that type.
                _currentInput = (ExternalSourceViewModel)model.Filters.FirstOrDefault(x => x is ExternalSourceViewModel);
                _currentOutput = (ExternalDestinationViewModel)model.Filters.FirstOrDefault(x => x is ExternalDestinationViewModel);
                if (_currentOutput != null)
                {
                    _currentOutput.FilteredSourceChanged += _currentExternalModel_FilteredSourceChanged;
                }
                if (_currentInput != null)
                {
                    Guid dataStamp = Guid.Empty;
                    if (_modelDataStamps.TryGetValue(model, out dataStamp) && dataStamp != _currentDataStamp)
                    {
                        _currentInput.Source = _lastSource;
                        _modelDataStamps[model] = _currentDataStamp;
                    }
                }

                // Unlike the window path, this neither changes the busy indicator nor checks
                // _hookedElements before adding.
                if (_currentModel != null)
                {
                    _currentModel.PropertyChanged -= subreportPropertyChanged;
                    _hookedElements.Remove(_currentModel);
                }
                _currentModel = model;
                if (_currentModel != null)
                {
                    _currentModel.PropertyChanged += subreportPropertyChanged;
                    _hookedElements.Add(_currentModel);
                }

                NotifyPropertyChangedGUI(() => PrintableObjects);
            }
        }

        /// <summary>
        /// Any filtered-source change from the focused model's destination filter reruns
        /// ExecuteFilter.
        /// </summary>
        private void _currentExternalModel_FilteredSourceChanged(object sender, FilteredSourceChangedArgs e)
        {
            ExecuteFilter();
        }

        /// <summary>
        /// Values outside 1 to 7 leave the control unchanged. Each branch sets only some
        /// properties, so the rest keep earlier values. For example, type 1 does not reset
        /// TabStripPlacement. Types 5 and 6 apply identical settings.
        /// </summary>
        private void SetDisplayTypeOnRadTabControl(RadTabControl container, int displayType)
        {
            if (displayType == 1)
            {
                container.TabOrientation = System.Windows.Controls.Orientation.Horizontal;
                container.Align = TabStripAlign.Justify;
            }
            else if (displayType == 2)
            {
                container.TabOrientation = System.Windows.Controls.Orientation.Horizontal;
                container.TabStripPlacement = System.Windows.Controls.Dock.Bottom;
                container.Align = TabStripAlign.Justify;
            }
            else if (displayType == 3)
            {
                container.TabOrientation = System.Windows.Controls.Orientation.Horizontal;
                container.TabStripPlacement = System.Windows.Controls.Dock.Bottom;
            }
            else if (displayType == 4)
            {
                container.TabOrientation = System.Windows.Controls.Orientation.Vertical;
                container.TabStripPlacement = System.Windows.Controls.Dock.Left;
                container.Align = TabStripAlign.Justify;
            }
            else if (displayType == 5)
            {
                container.TabOrientation = System.Windows.Controls.Orientation.Vertical;
                container.TabStripPlacement = System.Windows.Controls.Dock.Right;
                container.Align = TabStripAlign.Right;
            }
            else if (displayType == 6)
            {
                container.TabOrientation = System.Windows.Controls.Orientation.Vertical;
                container.TabStripPlacement = System.Windows.Controls.Dock.Right;
                container.Align = TabStripAlign.Right;
            }
            else if (displayType == 7)
            {
                container.TabOrientation = System.Windows.Controls.Orientation.Vertical;
                container.TabStripPlacement = System.Windows.Controls.Dock.Left;
                container.Align = TabStripAlign.Right;
            }

        }

    }
}
