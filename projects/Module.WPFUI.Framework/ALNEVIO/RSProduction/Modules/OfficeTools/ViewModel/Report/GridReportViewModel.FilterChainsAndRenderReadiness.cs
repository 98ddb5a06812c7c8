using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// The report's filters built from its template and chained by the template's links, the grid
    /// that shows them, the save commands, the dirty state of the filters and the render readiness
    /// that the report render service waits for.
    /// </summary>
    public partial class GridReportViewModel
    {
        private Grid gridView;

        /// <summary>The element the report is shown and printed as.</summary>
        public Grid GridView
        {
            get { return gridView; }
            set { gridView = value; NotifyPropertyChangedGUI(() => GridView); }
        }

        public RelayCommand SavePage { get; set; }
        public RelayCommand Configure { get; set; }
        public RelayCommand SaveCurrentCommand { get; set; }
        public RelayCommand SaveAsCommand { get; set; }

        /// <summary>Whether a filter of the report has changed since it was loaded.</summary>
        public bool IsDirty
        {
            get { return isDirty; }
        }

        /// <summary>
        /// One filter per filter item of the template, resolved by its type name, and the
        /// template's links as connections: the source hands its result on to the target, and a
        /// target takes one source.
        /// </summary>
        private void BuildFilters(dynamic template)
        {
            _filters = new List<FilterViewModelBase>();
            _connections = new List<FilterConnection>();
            var typeResolver = _container.Resolve<ITypeResolver>();

            foreach (var item in template.Filters)
            {
                try
                {
                    if (item.FullTypeName == null)
                    {
                        _log.Warning("Error loading filter with FullTypeName == null", "BuildFilters");
                        continue;
                    }
                    Type viewModelType = typeResolver.Resolve(item.FullTypeName);
                    if (viewModelType == null)
                        continue;

                    var filter = _container.Resolve(viewModelType, new ParameterOverride("item", (IRSProxyItem)item), new ParameterOverride("context", _renderContext)) as FilterViewModelBase;
                    if (filter == null)
                        continue;

                    filter.ParentReport = this;
                    filter.IsLoading = false;
                    filter.ViewIsLoaded = true;
                    filter.VisibleDuringRendering = filter.IsExposed;
                    filter.RequestFilterExecution += f_RequestFilterExecution;
                    filter.PropertyChanged += filterModelPropChangedHandler;
                    _filters.Add(filter);

                    if (filter is ReportCollectionFilterViewModel)
                        reportCollections.Add((ReportCollectionFilterViewModel)(object)filter);
                    else if (filter is ReportCollectionCanvasViewModel)
                        reportCollectionCanvases.Add((ReportCollectionCanvasViewModel)(object)filter);
                    else if (filter is ReportTemplateFilterViewModel)
                        reportTemplates.Add(filter);
                }
                catch (Exception e)
                {
                    _log.UnhandledException(e, "BuildFilters");
                }
            }

            foreach (var link in template.Links)
            {
                try
                {
                    if (string.IsNullOrEmpty(link.SourceID) || string.IsNullOrEmpty(link.DestinationID))
                        continue;
                    FilterViewModelBase source = _filters.FirstOrDefault(x => x.ID == new Guid(link.SourceID));
                    FilterViewModelBase target = _filters.FirstOrDefault(x => x.ID == new Guid(link.DestinationID));
                    if (source == null || target == null || target.IsConnected)
                    {
                        _log.Error("Unable to add link " + link.ID.ToString() + " of template " + template.ID.ToString(), "BuildFilters");
                        continue;
                    }
                    source.FilteredSourceChanged += target.HandleConnectedFilterChangeEvent;
                    source.ChildFilters.Add(target);
                    target.IsConnected = true;
                    _connections.Add(new FilterConnection(source, target, link));
                }
                catch (Exception e)
                {
                    _log.UnhandledException(e, "BuildFilters");
                }
            }
        }

        /// <summary>The report without a layout: its exposed filters' views, one row each.</summary>
        private void BuildGridView()
        {
            var grid = new Grid();
            int row = 0;
            foreach (var filter in _filters.Where(x => x.IsExposed).OrderBy(x => x.ExposeOrder))
            {
                var view = filter.View as UIElement;
                if (view == null)
                    continue;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(view, row++);
                grid.Children.Add(view);
            }
            GridView = grid;
        }

        private void NotifyPrintProperties()
        {
            NotifyPropertyChangedGUI(() => MultiPrint);
            NotifyPropertyChangedGUI(() => DumbPrint);
            NotifyPropertyChangedGUI(() => SinglePrintableObject);
            NotifyPropertyChangedGUI(() => IsPrintable);
        }

        private void filterModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsDirty" || _filters == null)
                return;
            int dirtyCount = _filters.Count(x => x.IsDirty);
            if (dirtyCount == previousDirtyCount)
                return;
            previousDirtyCount = dirtyCount;
            isDirty = dirtyCount > 0;
            NotifyPropertyChangedGUI(() => IsDirty);
        }

        #region execution and render readiness
        private bool FiltersReady()
        {
            return _filters != null && _filters.All(x => x.ViewIsLoaded);
        }

        /// <summary>
        /// Once every filter's view is loaded, the filters hear that the report is loaded and the
        /// filters at the start of each chain ask to run.
        /// </summary>
        private void ExecuteIfFiltersReady()
        {
            lock (lockAndLoad)
            {
                if (InitialLoadComplete || !FiltersReady())
                    return;
                _filters.ForEach(x => x.OnReportLoaded());
                foreach (var filter in _filters.Where(x => !x.IsConnected).ToList())
                    filter.ExecuteFilter();
                InitialLoadComplete = true;
            }
        }

        /// <summary>Runs the chains whose first filter has not run yet.</summary>
        public void EnsureUnstartedReportsExecute()
        {
            if (_filters == null)
                return;
            foreach (var filter in _filters.Where(x => !x.IsConnected && !x.HasExecuted).ToList())
                f_RequestFilterExecution(filter, new FilterViewModelBase.RequestExecutionEventArgs());
        }

        /// <summary>Runs every chain from its first filter, loaded view or not.</summary>
        public void ForceFilterExecution()
        {
            if (_filters == null)
                return;
            InitialLoadComplete = true;
            foreach (var filter in _filters.Where(x => !x.IsConnected).ToList())
                f_RequestFilterExecution(filter, new FilterViewModelBase.RequestExecutionEventArgs());
        }

        /// <summary>
        /// Ready when the report has loaded, no chain is running, every chain has run and no
        /// nested report is still pending.
        /// </summary>
        public bool IsRenderReady()
        {
            return InitialLoadComplete && !IsBusy && _filters != null
                && _filters.Where(x => !x.IsConnected).All(x => x.HasExecuted)
                && !_filters.Any(x => x.HasPendingNestedReports);
        }

        /// <summary>Completes when the report is render ready, or false when a timeout is signalled.</summary>
        public Task<bool> WaitUntilRenderReadyAsync(CancellationToken cancellationToken)
        {
            var tcs = LazyInitializer.EnsureInitialized(ref _renderReadyTcs, () => new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously));
            cancellationToken.Register(() => tcs.TrySetCanceled());
            TryCompleteRenderReady();
            // Nested reports finish on their own, so readiness is polled until they do.
            if (!tcs.Task.IsCompleted && Interlocked.Exchange(ref _renderReadyPollStarted, 1) == 0)
            {
                Task.Run(async () =>
                {
                    while (!tcs.Task.IsCompleted)
                    {
                        await Task.Delay(250).ConfigureAwait(false);
                        TryCompleteRenderReady();
                    }
                });
            }
            return tcs.Task;
        }

        public void SignalRenderReadyTimeout()
        {
            var tcs = LazyInitializer.EnsureInitialized(ref _renderReadyTcs, () => new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously));
            tcs.TrySetResult(false);
        }

        private void TryCompleteRenderReady()
        {
            if (_renderReadyTcs != null && IsRenderReady())
                _renderReadyTcs.TrySetResult(true);
        }

        public string GetRenderReadinessDiagnostics()
        {
            var filters = _filters ?? new List<FilterViewModelBase>();
            return string.Format("[InitialLoadComplete={0} IsBusy={1} Filters={2} Executed={3} PendingNested={4} RenderReady={5}]",
                InitialLoadComplete, IsBusy, filters.Count, filters.Count(x => x.HasExecuted),
                filters.Count(x => x.HasPendingNestedReports), _filters != null && IsRenderReady());
        }
        #endregion
    }
}
