/*
 * Part of the report collection filter that caches per-collection view settings and manages child
 * filters, event unhooking and tab templates. CacheCollectionSettings splits the saved settings
 * XML into one string per collection Guid. FetchCollectionSettings then hands each string out
 * once, when that collection loads. GetChildren creates the input filter on demand, but only on an
 * STA thread. DetachEventHandlers unsubscribes from every hooked UI element and sub-report and
 * drops the current output and model.
 */
using System;
using Telerik.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Telerik.Windows.Data;
using System.Windows.Markup;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReportCollectionFilterViewModel : FilterViewModelBase
    {
        #region Properties 

        /// <summary>
        /// Reads return the saved collection position, so the stored filter setting reflects that
        /// field.
        /// </summary>
        [FilterSetting]
        public string CurrentView { 
            get => _savedCollectionPosition;
            set => _ = value;
        }

        /// <summary>
        /// Determines the handler to be called when the filter "outputs" event. In ReportCollectionFilterView this means showing the collection
        /// </summary>
        public EventHandler<FilteredSourceChangedArgs> OutputChangedHandler {
            get => _outputChangedHandler;
            set => _outputChangedHandler = value;
        }
    #endregion Properties 

        #region Methods 

        /// <summary>
        /// Extract collection settings from a collection
        /// </summary>
        /// <param name="collectionInstance"></param>
        /// <returns></returns>
        private string FetchCollectionSettings(CollectionInstance collectionInstance)
        {
            var result = "";

            // Dynamic, so ID is resolved at runtime and must match the Guid keys written by
            // CacheCollectionSettings.
            dynamic DataSource = collectionInstance.Collection;
            // Settings are consumed on the first fetch: if Guid A was cached, the first call
            // returns its XML, a second call returns "" because the entry was removed.
            if (DataSource != null && _collectionSettingsToLoad.ContainsKey(DataSource.ID)) {
                result = _collectionSettingsToLoad[DataSource.ID];

                //Clear characteristics to be applied after first load
                _collectionSettingsToLoad.Remove(DataSource.ID);
            }

            // Empty string means no settings, either because the collection is null or because
            // nothing is pending for its ID.
            return result;
        }
        /// <summary>
        /// Attempts to save the current ViewCollection settings
        /// </summary>
        private void CacheCollectionSettings()
        {
            // Null or empty settings leave both dictionaries unchanged.
            if (!string.IsNullOrEmpty(_reportCollectionSettings))
            {
                //Attempt to extract settings per collection
                XElement node = XElement.Parse(_reportCollectionSettings);
                var collectionSettingElements = node.Elements("Collection");
                foreach (System.Xml.Linq.XElement el in collectionSettingElements)
                {
                    Guid g;
                    // Elements whose Guid attribute does not parse are skipped.
                    if (Guid.TryParse(el.Attribute("Guid").Value,out g)) {
                        // The same XML goes into both dictionaries. _collectionSettingsToLoad is
                        // emptied as collections load, while _deviantSettings keeps its copy. For
                        // a repeated Guid, the later element overwrites the earlier one.
                        _collectionSettingsToLoad[g] = el.ToString();
                        _deviantSettings[g] = el.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Overrides the base class implementation to include all sub-level filters underneath the collection filter
        /// </summary>
        /// <returns></returns>
        public override List<FilterViewModelBase> GetChildren() {
            List<FilterViewModelBase> filters = new List<FilterViewModelBase>();

            //Only instantiate the collection view if we have the appropriate thread state
            if (_currentInput == null && Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                InitContainer();
            
            // On a non-STA thread with no input yet, or if InitContainer leaves it null, the list
            // is returned empty.
            if (_currentInput != null)
                filters.Add(_currentInput);
            return filters;
        }

        private void DetachEventHandlers() {
            if (_hookedElements != null) {
                foreach (var element in _hookedElements) {
                    // Each element type is unhooked from the handlers it was hooked with. Elements
                    // of other types are passed over.
                    if (element is RadTabControl)
                    {
                        (element as RadTabControl).SelectionChanged -= tab_SelectionChanged;
                        (element as RadTabControl).PreviewSelectionChanged -= tab_PreviewSelectionChanged;
                    }
                    else if (element is Window)
                        (element as Window).Closing -= wnd_Closing;
                    else if (element is RadTabItem)
                        (element as RadTabItem).MouseLeftButtonUp -= tab_MouseLeftButtonUp;
                    else if (element is GridReportViewModel)
                        (element as GridReportViewModel).PropertyChanged -= subreportPropertyChanged;
                }
            }

            // Unsubscribes before clearing the reference, so the old output can no longer call
            // back into this view model.
            if (_currentOutput != null) {
                _currentOutput.FilteredSourceChanged -= _currentExternalModel_FilteredSourceChanged;
                _currentOutput = null;
            }
            _currentModel = null;
        }

        protected override void ApplyFilter()
        {
        }
        public void FetchTemplates() {
            // Each template field is replaced only when View is a FrameworkElement holding that
            // resource key. Otherwise the previous template is kept.
            if (View is FrameworkElement)
            {
                var v = View as FrameworkElement;
                if (v.Resources.Contains("HorizontalTabTemplate"))
                    _horizontalTabTemplate = (DataTemplate)v.Resources["HorizontalTabTemplate"];
                if (v.Resources.Contains("VerticalTabTemplate"))
                    _verticalTabTemplate = (DataTemplate)v.Resources["VerticalTabTemplate"];
            }
        }

        /// <summary>
        /// Tab header model pairing a backend item with a selection flag.
        /// </summary>
        public class RSTabHeader : ALNEVIO.RSProduction.Framework.Model.PropertyChangedBase
        {
            public IRSProxyItem BackendInstance { get; set; }
            private bool _selected;
            public bool Selected
            {
                get => _selected;
                set
                {
                    // PropertyChanged is raised only on a real change, so setting the same value
                    // again notifies nothing.
                    if (_selected != value)
                    {
                        _selected = value;
                        NotifyPropertyChanged(() => Selected);
                    }
                }
            }
        }

        #endregion Methods 

        /// <summary>
        /// Groups the per-window objects: sub-report model, input filter, tab, collection and
        /// window.
        /// </summary>
        private class WindowModel
        {
            public GridReportViewModel Model;
            public ExternalSourceViewModel Input;
            public RadTabItem TabItem;
            public CollectionInstance CollectionInstance;
            public Window Window;
        }

        /// <summary>
        /// Holds a dynamically typed collection plus a BuildViewModel flag. FetchCollectionSettings
        /// reads the collection's ID from it.
        /// </summary>
        private class CollectionInstance
        {
            public dynamic Collection;
            public bool BuildViewModel;
        }

    }
}
