/*
 * Builds, caches and links the grid report view models behind nested sub-report collections shown
 * in tab controls. CreateCollectionInstance records each new instance's ancestor chain in
 * _contentPath. FetchReportViewModel reuses a cached model from _resolvedModels or resolves a new
 * one through the Unity container, evicts the least recently viewed model when too many are
 * cached, and then maps the result onto the instance's ancestors. FindAndRemoveTabContent detaches
 * an evicted view from the tabs, and subreportPropertyChanged forwards busy, dirty and printable
 * changes from the current model to this filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using System.Windows.Documents;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Newtonsoft.Json;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReportCollectionFilterViewModel : FilterViewModelBase
    {
        #region Methods

        /// <summary>
        /// For any orientation other than vertical or horizontal, the item keeps its existing
        /// header template.
        /// </summary>
        private void SetTemplates(RadTabControl ctrl, RadTabItem item)
        {
            if (ctrl.TabOrientation == Orientation.Vertical)
                item.HeaderTemplate = _verticalTabTemplate;
            else if (ctrl.TabOrientation == Orientation.Horizontal)
                item.HeaderTemplate = _horizontalTabTemplate;
        }


        private CollectionInstance CreateCollectionInstance(Object collection, CollectionInstance parent)
        {
            CollectionInstance result = new CollectionInstance();
            result.Collection = collection;
            // The path is the parent's own path with the parent appended, so it runs from the root
            // to the immediate parent; for example, if P has path [R], a child of P gets [R, P].
            _contentPath.Add(result, new List<CollectionInstance>());
            if (_contentPath.ContainsKey(parent) && _contentPath[parent].Count > 0)
            {
                _contentPath[result].AddRange(_contentPath[parent]);
            }
            _contentPath[result].Add(parent);
            return result;
        }

        private void FindAndRemoveTabContent(RadTabControl container, object content)
        {
            // Items that are not RadTabItem are skipped; nested RadTabControl content is searched
            // recursively, and matching content is cleared through the dispatcher.
            foreach (var item in container.Items)
            {
                if (item is RadTabItem)
                {
                    RadTabItem tabItem = item as RadTabItem;
                    if (tabItem.Content == content)
                    {
                        dispatcherHelper.Invoke(new Action(() => { tabItem.Content = null; } ));
                    }
                    else if (tabItem.Content is RadTabControl)
                    {
                        FindAndRemoveTabContent(tabItem.Content as RadTabControl, content);
                    }
                }
            }
        }

        private GridReportViewModel FetchReportViewModel(CollectionInstance collectionInstance)
        {
            GridReportViewModel result = null;
            // A cache hit refreshes ViewedTimestamp, which sets the eviction order below.
            if (_resolvedModels.ContainsKey(collectionInstance) && _resolvedModels[collectionInstance] != null)
            {
                result = _resolvedModels[collectionInstance];
                result.ViewedTimestamp = RSDateTime.Now;
            }
            else
            {


                // Collection is read dynamically, so it must expose a Report property at runtime.
                var reportViewItem = ((dynamic)collectionInstance.Collection).Report;

                if (reportViewItem != null && collectionInstance.BuildViewModel == true)
                {
                    // The model is resolved with constructor overrides: toolbar off, initial
                    // settings from FetchCollectionSettings, and this filter's shared Parameters.
                    result = container.Resolve<GridReportViewModel>(
                    new ParameterOverride("reportViewItem", ((dynamic)collectionInstance.Collection).Report),
                    new ParameterOverride("useToolBar", false),                
                    new ParameterOverride("overrideInitialSettingsString", FetchCollectionSettings(collectionInstance)),
                    new ParameterOverride("parameters", Parameters));

                    if (result.View != null)
                        (result.View as FrameworkElement).Margin = new Thickness(-1);

                    result.ShowBusyIndicatior = false;

                    _resolvedModels[collectionInstance] = result;
                    // A new model's data stamp starts at Guid.Empty.
                    _modelDataStamps.Add(result, Guid.Empty);

                    // Only entries whose model appears once among the cached values are counted,
                    // so models shared with ancestor instances are not counted as cached.
                    var check = from x in _resolvedModels where x.Value != null && _resolvedModels.Values.Where(y => y == x.Value).Count() <= 1 select x;
                    if (check.Count() > _maxCachedCollections)
                    {
                       // With _maxCachedCollections at 5 and six counted models, the one with the
                       // oldest ViewedTimestamp is removed from the tabs, disposed and dropped
                       // from both dictionaries.
                       var toPurge = (from x in check select x).OrderBy(x => x.Value.ViewedTimestamp).FirstOrDefault();
                       FindAndRemoveTabContent(_builtContainer as RadTabControl, toPurge.Value.View);
                       toPurge.Value.Dispose();
                       _resolvedModels.Remove(toPurge.Key);
                       if (_modelDataStamps.ContainsKey(toPurge.Value))
                          _modelDataStamps.Remove(toPurge.Value);
                    }
                }
            }
            
            if (_contentPath.ContainsKey(collectionInstance))
            {
                // Ancestors are walked from the nearest parent up to the root, and each is mapped
                // to this model. For path [R, P] with neither in an external window, both map to
                // result; if P is open in an external window, P is mapped and the walk stops, so R
                // keeps its previous model.
                for (int i = _contentPath[collectionInstance].Count - 1; i >= 0; i--)
                {
                    var subInstance = _contentPath[collectionInstance][i];
                    if (_externalWindows.Values.FirstOrDefault(x=>x.CollectionInstance == subInstance)!=null)
                    {   
                        _resolvedModels[subInstance] = result;
                        break;
                    }
                    else if (!_resolvedModels.ContainsKey(subInstance))
                        _resolvedModels.Add(subInstance, result);
                    else
                        _resolvedModels[subInstance] = result;
                }
            }

            return result;
        }

        private void subreportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                // Busy state follows the current model only, whichever subreport raised the event.
                IsBusy = _currentModel != null && _currentModel.IsBusy;
                NotifyPropertyChangedGUI(() => IsBusy);
                NotifyPropertyChangedGUI(() => BusyIndicatorActive);
            }
            else if (e.PropertyName == "IsDirty")
            {
                if (_currentModel != null)
                {
                    // IsDirty is only ever set to true here and is never cleared.
                    if (_currentModel.IsDirty)
                        IsDirty = _currentModel.IsDirty;
                    // ReportCollectionSettings is re-announced on the dispatcher after any dirty
                    // change of the current model.
                    dispatcherHelper.Invoke(new Action(() => { NotifyPropertyChanged(() => ReportCollectionSettings); }));
                }
            }
            else if (e.PropertyName == "PrintableObjects")
                NotifyPropertyChangedGUI(() => PrintableObjects);
        }    

        #endregion Methods
    }
}
