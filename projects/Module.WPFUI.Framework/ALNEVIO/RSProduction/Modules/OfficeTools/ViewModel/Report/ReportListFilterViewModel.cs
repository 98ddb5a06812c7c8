using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public class ReportListFilterViewModel : FilterViewModelBase
    {
        #region Fields

        /// <summary>
        /// Event aggregator / dispatcher
        /// </summary>
        private IEventDispatcher _eventDispatcher;

        /// <summary>
        /// Local delegate for event handling. Holder of the delegate instance allows
        /// us to apply different filtering for the same class instance.
        /// (Derived classed can hold various instances of delegates in similar manner)
        /// </summary>
        private Action<object> _handleEventAction;

        /// <summary>
        /// Holder of available filter view models
        /// </summary>
        ObservableCollection<FilterViewModelBase> _availableFilters = new ObservableCollection<FilterViewModelBase>();

        /// <summary>
        /// Is grid uniform
        /// </summary>
        private bool _uniformGrid;

        /// <summary>
        /// Is grid is a wrap grid
        /// </summary>
        private bool _wrapGrid;

        /// <summary>
        /// Selected template
        /// </summary>
        private IRSProxyItem _selectedTemplate;
        

        /// <summary>
        /// Defines that grouped entities of persistance manager should also monitored
        /// </summary>
        private bool _monitorGroupedEntity;

        /// <summary>
        /// Attached event handlers
        /// </summary>
        private bool _eventsAttached;
        #endregion


        #region Constructor

        /// <summary>
        /// A default constructor with default parameters
        /// </summary>
        /// <param name="container"></param>
        /// <param name="dispatcherHelper"></param>
        /// <param name="item"></param>
        /// <param name="context"></param>
        public ReportListFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper,
            IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            // Use different source
            this.useDiffSource = true;


            // Different things depending if item has questionnaire binded to it
            if (HasBackend)
            {
                // Is the questionnaire instance a new one
                if (BackendInstance.IsNew)
                {
                    // A default size is set only when the bound backend instance is new.
                    Width = 400;
                    Height = 300;
                }
            }

            // Resolve event dispatcher
            _eventDispatcher = container.Resolve<IEventDispatcher>();


            // Attach event handlers
            AttachEventHandlers();
        }

        /// <summary>
        /// Overridden disposing of unmanaged resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Sub filters are disposed before the handlers are detached and before the base class
            // is disposed.
            DisposeSubFilters();
            DetachEventHandlers();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Dispose sub filters
        /// </summary>
        protected void DisposeSubFilters()
        {
            foreach (FilterViewModelBase subFilter in this._availableFilters)
            {
                subFilter.Dispose();
            }
            // Clearing keeps the same collection instance, so any items binding that still holds
            // it sees it become empty.
            this._availableFilters.Clear();
        }


        #endregion


        #region Properties

        /// <summary>
        /// Name of the view model
        /// </summary>
        public override string Name { get { return "Report list"; } }


        /// <summary>
        /// Available report templates
        /// </summary>
        [Browsable(false)]
        public IEnumerable<IRSProxyItem> AvailableReportTemplates
        {
            get
            {
                // The model is queried again on every read; nothing is cached.
                return model.GetItems(RSEntityTypes.RSReportTemplate, true);
            }
        }

        /// <summary>
        /// Is grid uniform
        /// </summary>
        [Category("Form")]
        [FilterSetting]
        public bool UniformGrid
        {
            get { return _uniformGrid; }
            set
            {
                if (_uniformGrid != value)
                {
                    // The layouts are mutually exclusive, so choosing uniform clears wrap.
                    // NormalGrid is derived from both flags, so it is raised first when leaving
                    // normal mode and last when returning to it.
                    _uniformGrid = value;
                    _wrapGrid = false;
                    if (!NormalGrid)
                    {
                        NotifyPropertyChangedGUI(() => this.NormalGrid);
                    }
                    NotifyPropertyChangedGUI(() => this.WrapGrid);
                    NotifyPropertyChangedGUI(() => this.UniformGrid);
                    if (NormalGrid)
                    {
                        NotifyPropertyChangedGUI(() => this.NormalGrid);
                    }
                }
            }
        }

        /// <summary>
        /// Is grid is a wrap grid
        /// </summary>
        [Category("Form")]
        [FilterSetting]
        public bool WrapGrid
        {
            get { return _wrapGrid; }
            set
            {
                if (_wrapGrid != value)
                {
                    // Choosing wrap clears uniform. NormalGrid is raised first when normal mode
                    // ends and last when it resumes, the same as in UniformGrid.
                    _wrapGrid = value;
                    _uniformGrid = false;
                    if (!NormalGrid)
                    {
                        NotifyPropertyChangedGUI(() => this.NormalGrid);
                    }
                    NotifyPropertyChangedGUI(() => this.UniformGrid);
                    NotifyPropertyChangedGUI(() => this.WrapGrid);
                    if (NormalGrid)
                    {
                        NotifyPropertyChangedGUI(() => this.NormalGrid);
                    }
                }
            }
        }

        /// <summary>
        /// Normal grid
        /// </summary>
        public bool NormalGrid
        {
            get { return !_wrapGrid && !_uniformGrid; }
        }

        /// <summary>
        /// Selected template
        /// </summary>
        [Browsable(false)]
        [FilterSetting]
        public IRSProxyItem SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                if (_selectedTemplate != value)
                {
                    _selectedTemplate = value;
                    NotifyPropertyChangedGUI(() => this.SelectedTemplate);
                }
            }
        }
        

        /// <summary>
        /// Normal grid
        /// </summary>
        public ObservableCollection<FilterViewModelBase> NormalGridItems
        {
            get
            {
                // Only the items property for the current layout returns the shared collection;
                // the other two return null. All three setters replace the same collection
                // whatever the layout.
                return (NormalGrid ? this._availableFilters : null);
            }
            set
            {
                this._availableFilters = value;
            }
        }

        /// <summary>
        /// Wrap panel
        /// </summary>
        public ObservableCollection<FilterViewModelBase> WrapPanelItems
        {
            get
            {
                return (WrapGrid ? this._availableFilters : null);
            }
            set
            {
                this._availableFilters = value;
            }
        }

        /// <summary>
        /// Uniform grid
        /// </summary>
        public ObservableCollection<FilterViewModelBase> UniformGridItems
        {
            get
            {
                return (UniformGrid ? this._availableFilters : null);
            }
            set
            {
                this._availableFilters = value;
            }
        }

        /// <summary>
        /// Gets or sets that should grouped entities of persistance manager be also monitored
        /// </summary>
        [Category("Behind the scenes")]
        [FilterSetting]
        public bool MonitorGroupedEntity
        {
            get { return _monitorGroupedEntity; }
            set
            {
                if (_monitorGroupedEntity != value)
                {
                    _monitorGroupedEntity = value;
                    NotifyPropertyChangedGUI(() => this.MonitorGroupedEntity);
                }
            }
        }

        #endregion

        #region Methods



        /// <summary>
        /// Filter functionality
        /// </summary>
        protected override void ApplyFilter()
        {
            // Filters are bound to the view, so the whole diff is applied on the dispatcher
            // thread. Nothing happens unless there is a source, a selected template and at least
            // one diff entry.
            this.dispatcherHelper.Invoke(() =>
            {
                if (this.Source != null && this._selectedTemplate != null && this.DiffSource.Count > 0)
                {
                    // The source is snapshotted once so positions stay fixed while filters are
                    // removed, inserted and updated. When every source row has a New diff (3 rows,
                    // 3 New entries), the list is rebuilt from scratch further down.
                    List<ReportDataItem> sourceList = this.Source.ToList();

                    // All new?
                    bool allNew = this.DiffSource.Count(x => x.DiffType == DiffReportDataItem.DiffTypes.New) == sourceList.Count;

                    // Remove all deleted/missing item
                    if (this.DiffSource.Count(diff => diff.DiffType == DiffReportDataItem.DiffTypes.Remove) > 0)
                    {
                        // Removals run before insertions, so the source indexes used by the later
                        // steps line up with the remaining filters. Each removed diff entry takes
                        // out at most one filter, the last match, and that filter is disposed
                        // before it leaves the list.
                        foreach (DiffReportDataItem dataItem in this.DiffSource.Where(diff => diff.DiffType == DiffReportDataItem.DiffTypes.Remove))
                        {
                            for (int i = this._availableFilters.Count - 1; i >= 0; i--)
                            {
                                // Compare report entities
                                if (this.AreEqual(this._availableFilters[i].Source.FirstOrDefault(), dataItem))
                                {
                                    // Dispose removed filter
                                    this._availableFilters[i].Dispose();
                                    this._availableFilters.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                    }

                    // Add all new items
                    if (this.DiffSource.Count(diff => diff.DiffType == DiffReportDataItem.DiffTypes.New) > 0)
                    {
                        // Go through all new items and find their position in the source
                        if (!allNew)
                        {
                            // Each New row is placed at its index in the source. New entries whose
                            // row cannot be found in the source are skipped.
                            foreach (DiffReportDataItem dataItem in this.DiffSource.Where(diff => diff.DiffType == DiffReportDataItem.DiffTypes.New))
                            {
                                int insertAt = -1;

                                // Find position
                                for (int i = 0; i < sourceList.Count; i++)
                                {
                                    // Compare report entities
                                    if (this.AreEqual(sourceList[i], dataItem))
                                    {
                                        insertAt = i;
                                        break;
                                    }
                                }

                                // Add the piece
                                if (insertAt >= 0)
                                {
                                    // Make a copy/clone
                                    ReportTemplateFilterViewModel itemVM = CreateNewReportTemplate(new ReportDataItem(sourceList[insertAt]));

                                    // Add to list
                                    if (insertAt >= sourceList.Count - 1)
                                    {
                                        // A row at or past the last source index is appended. With
                                        // 4 source rows, a row found at index 3 is appended, while
                                        // one found at index 1 is inserted at 1 and shifts the
                                        // later filters down by one.
                                        this._availableFilters.Add(itemVM);
                                    }
                                    else
                                    {
                                        this._availableFilters.Insert(insertAt, itemVM);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Every source row gets a filter in source order. Existing filters are
                            // not cleared here, so this relies on the list being empty when all
                            // rows are new.
                            foreach (ReportDataItem dataItem in this.Source)
                            {
                                // Make a copy/clone
                                ReportTemplateFilterViewModel itemVM = CreateNewReportTemplate(new ReportDataItem(dataItem));

                                // Add to list
                                this._availableFilters.Add(itemVM);
                            }
                        }
                    }

                    // Go through left sites and update all changed entities
                    foreach (DiffReportDataItem dataItem in this.DiffSource.Where(diff => diff.DiffType == DiffReportDataItem.DiffTypes.None))
                    {
                        // The source index is used directly as the filter index. This depends on
                        // filter i showing sourceList[i] after the removals and insertions above.
                        // Each matching filter gets a fresh one-item list holding a copy of its
                        // row.
                        for (int i = sourceList.Count - 1; i >= 0; i--)
                        {
                            // Compare report entities
                            if (this.AreEqual(sourceList[i], dataItem))
                            {
                                List<ReportDataItem> newEntities = new List<ReportDataItem>();
                                newEntities.Add(new ReportDataItem(sourceList[i]));
                                this._availableFilters[i].Source = newEntities;
                                break;
                            }
                        }
                    }
                }
            });
        }

        private ReportTemplateFilterViewModel CreateNewReportTemplate(ReportDataItem dataItem)
        {
            // The new filter is resolved with this filter's context passed as the "context"
            // constructor argument. Its Context is then replaced by a new one with design-time
            // mode off. Each sub filter shows exactly one copied row.
            ReportTemplateFilterViewModel itemVM = container.Resolve<ReportTemplateFilterViewModel>(new ParameterOverride("context", this.Context));
            itemVM.SelectedTemplate = this._selectedTemplate;
            itemVM.PreviewTemplate = true;
            itemVM.Context = new RenderContext() { DesignTimeMode = false };

            List<ReportDataItem> sourceList = new List<ReportDataItem>();
            itemVM.OnReportLoaded();
            sourceList.Add(dataItem);
            itemVM.Source = sourceList;
            return itemVM;
        }

        #endregion


        #region EventHandling

        /// <summary>
        /// Attached event handlers if not already
        /// </summary>
        private void AttachEventHandlers()
        {
            if (this.MonitorGroupedEntity)
            {
                // The flag records attachment so that detaching runs only once.
                _eventsAttached = true;
            }
        }

        /// <summary>
        /// Detach event handlers if not already
        /// </summary>
        private void DetachEventHandlers()
        {
            if (_eventsAttached)
            {
                _eventsAttached = false;
            }
        }


        #endregion
    }
}
