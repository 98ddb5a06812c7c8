/*
 * Builds the reporting feature of a Prism application by filling one shared Unity container. The
 * constructor registers the module itself as IReportModule. Initialize then resolves three outside
 * services and builds a single ReportModel from them. It maps the report services and a long run
 * of view interfaces as transient types and registers each filter view model under a string name
 * of IFilterViewModel. Last, it pairs view-model classes with view interfaces through a
 * ViewModelLocator built over the same container. The module keeps no state of its own besides the
 * container reference, and every mapping it makes stays in that container.
 */
using ALNEVIO.RSProduction.Framework;
using Microsoft.Practices.Unity;
using Prism.Modularity;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ServiceLocator = ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelLocator;
using RSEntityTypes = global::DataRepositoryShared.RSEntityTypes;
using Library.Reports.Service;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Report;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout;

namespace Library.Reports
{
    /// <summary>
    /// Prism module that registers the reporting feature into the shared Unity container and also
    /// serves as IReportModule. Nothing it registers is ever removed, so the mappings last as long
    /// as the container.
    /// </summary>
    public class ReportModule : IModule, IReportModule
    {
        /// <summary>
        /// Assigned only in the constructor, so Container always returns the container this module
        /// was built with.
        /// </summary>
        private IUnityContainer _container;
        /// <summary>
        /// The container is injected when the module is built. Registering this object as
        /// IReportModule here, before Initialize, makes it resolvable even by code that runs before
        /// the types below exist. RegisterInstance keeps a single container-wide instance, so
        /// another ReportModule built over the same container would replace this one.
        /// </summary>
        public ReportModule(IUnityContainer container)
        {
            // The container argument is used directly here, not through _container, so this
            // registration does not depend on the field assignment below, and swapping the two
            // lines would change nothing. The object registered is this very module instance, so
            // any caller holding IReportModule is talking to the same object Prism drives through
            // IModule.
            container.RegisterInstance<IReportModule>(this);
            // This is the only write to _container. RegisterModuleTypes and the Container property
            // both read it, so every mapping made in Initialize lands in the container passed to
            // this constructor and nowhere else.
            _container = container;
        }

        /// <summary>
        /// Returns the same container the module registers into. Holders of IReportModule can use
        /// it to resolve the types below once Initialize has run.
        /// </summary>
        public IUnityContainer Container
        {
            // There is no null check and no lazy creation here. The getter hands back exactly what
            // the constructor received.
            get { return _container; }
        }

        /// <summary>
        /// Prism calls this once after construction. The reporting interfaces are only mapped after
        /// this call, so resolving any of them earlier fails.
        /// </summary>
        public void Initialize()
        {
            // All registration work happens inside this one call, with no try/catch around it. If
            // something fails partway, such as one of the first Resolve calls, the mappings made
            // before the failure stay in the container and the later ones are never made. The
            // exception then travels back to whoever invoked Initialize.
            RegisterModuleTypes();
        }

        /// <summary>
        /// Order matters only at the start: ReportModel's three dependencies must already be
        /// resolvable before the model is built and registered. The view and view-model
        /// registrations after that do not depend on one another's order. The only exception is
        /// that a repeated type and name replaces the earlier entry.
        /// </summary>
        private void RegisterModuleTypes()
        {
            // ILog, IEnvironment and IDataModel come from outside this module. If the modules that
            // register them have not been initialized yet, Unity cannot build an interface it has
            // no mapping for, so Resolve throws and this module fails to load. This module
            // therefore has to initialize after them.
            var logger = _container.Resolve<ILog>();
            // The logger and environment are held in locals only to pass them into the ReportModel
            // constructor below, and nothing else in the method reads them. IDataModel is resolved
            // inside that constructor call, so it is looked up after these two, and a missing
            // IDataModel mapping surfaces there.
            var environment = _container.Resolve<IEnvironment>();
            // The model is built once, here, rather than registered as a type. Its constructor
            // runs during module start-up, so an exception from it stops the whole module. Every
            // consumer then shares this one instance together with the data model, environment and
            // logger resolved above.
            var reportModel = new ReportModel(_container.Resolve<IDataModel>(), environment, logger);

            // RegisterInstance keeps this one object for the life of the container. Switching to
            // RegisterType would hand each consumer its own model, and they would stop seeing each
            // other's state.
            _container.RegisterInstance<IReportModel>(reportModel);
            // No lifetime manager is given, so these services are transient. Each Resolve builds a
            // new instance, and no state is shared between callers through the service object
            // itself.
            _container.RegisterType<IPrintingService, PrintingService>();
            // With a transient mapping, Unity constructs ReportRenderService afresh on every
            // Resolve and fills its constructor arguments from the container at that moment. An
            // interface argument with no mapping therefore fails at resolve time, not during
            // Initialize.
            _container.RegisterType<IReportRenderService, ReportRenderService>();
            // RegisterType only records the mapping and builds nothing now. Any error in
            // ReportImageService's construction first shows up when something resolves
            // IReportImageService, long after module start-up has succeeded.
            _container.RegisterType<IReportImageService, ReportImageService>();

            //Views
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.FilterView>();
            // Views are also registered without a lifetime manager. Every Resolve therefore yields
            // a new view object, and no view instance is shared between two screens or two open
            // reports.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.ITimeFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.TimeFilterView>();
            // This view comes from View.Report.Filters, while the entries on either side come from
            // UI.View.Report. That namespace is not in the using list, so its types have to be
            // written in full. The view model later paired with this view is
            // CollapsibleIntervalTimeFilterViewModel, whose filter name is
            // "CollapsibleTimeFilterViewModel".
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ICollapsibleTimeFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.CollapsibleTimeFilterView>();
            // ReportEditorViewModel uses this view both under an empty key and for several entity
            // types further down.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IReportEditorView, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.ReportEditorView>();
            // SinglePropertyFilterView is the view that SinglePropertyFilterViewModel is paired
            // with further down. That view model is reached by name through the key
            // "SingleDateFilterViewModel", so the view, the class and the key use three different
            // words.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ISinglePropertyFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.SinglePropertyFilterView>();
            // The plain interval-time view and the data-source variant on the next line are
            // separate interfaces. Each is paired below with its own view model, so changing one
            // does not affect the other.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IIntervalTimeFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IntervalTimeFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IIntervalTimeDataSourceFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IntervalTimeDataSourceFilterView>();
            // IGridFilterView is a filter view and is unrelated to IGridReportView mapped further
            // down. The former is paired with GridFilterViewModel and the latter with
            // GridReportViewModel, so the two grids must not be confused when editing pairings.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IGridFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.GridFilterView>();
            // ExternalSourceView belongs to ExternalSourceViewModel. That view model is reachable
            // three ways in this method: unnamed as IExternalSourceViewModel, by the filter name
            // "ExternalSourceViewModel", and through its view pairing near the end.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IExternalSourceView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ExternalSourceView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IExternalDestinationView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ExternalDestinationView>();
            // This is the first of three report-collection views. The tree and canvas views are
            // mapped further down, and each of the three has its own view model and filter name.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportCollectionFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ReportCollectionFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITemplateFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.TemplateFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEntityTemplateFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.EntityTemplateFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IGroupByDimensionFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.GroupByDimensionFilterView>();
            // The group-by and sort-by dimension views are separate interfaces, each paired with a
            // matching view model whose filter name equals its class name.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ISortByDimensionFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.SortByDimensionFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IFirstOrDefaultFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.FirstOrDefaultFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IOEEDataFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.OEEDataFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEnergyFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.EnergyFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IItemDataSourceFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ItemDataSourceFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITimeLineFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.TimeLineFilterView>();
            // This is the filter view for ProductionOverviewFilterViewModel. It is not the
            // IProductionOverview view that ProductionOverviewModel is paired with at the head of
            // the pairing list.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IProductionOverviewFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ProductionOverviewFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IPythonScriptFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.PythonScriptFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IPagerFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.PagerFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IStopDataFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.StopDataFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IScrappedUnitsFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ScrappedUnitsFilterView>();
            // IReportViewView comes from UI.View.Report, like the editor, grid-report and diagram
            // views. Its view model, ReportViewViewModel, has no filter name, so it is reached
            // only through its pairing.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IReportViewView, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.ReportViewView>();
            // ReportSavePageView sits in View.Report rather than its Filters sub-namespace. Its
            // view model, ReportSavePageViewModel, is paired near the start of the pairing list
            // and has no filter name.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.IReportSavePageView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.ReportSavePageView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IDimensionFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.DimensionFilterView>();
            // GridReportView is the view for GridReportViewModel. That class is also mapped
            // unnamed to IGridReportViewModel just after the view list, so the grid report has
            // both an interface route and a pairing.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IGridReportView, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.GridReportView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportTemplateFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ReportTemplateFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportListFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ReportListFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IXamlFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.XamlFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IMatrixFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.MatrixFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITimerTriggerFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.TimerTriggerFilterView>();
            // The two layout views come from View.Report.Layout, which the using list imports.
            // Their view models are paired under the same empty key as the filters, but neither
            // has a filter name.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout.IGridLayoutView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout.GridLayoutView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout.ILayoutEditorView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout.LayoutEditorView>();
            // StopReasonCommentListView's view model is registered under the name
            // "StopReasonCommentListViewModel". Like several others, that name carries no "Filter"
            // even though the view model is listed among the filters.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IStopReasonCommentListView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.StopReasonCommentListView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITextItemView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.TextItemView>();
            // IMergeFilterView belongs to MergeFilterViewModel. It is a different view from
            // IIntervalMergerFilterView mapped further down, and the two view models have separate
            // filter names.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IMergeFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.MergeFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITreeMapFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.TreeMapFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IWebPageFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.WebPageFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IStopReasonFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.StopReasonFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITextInputFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.TextInputFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IApplicationStateToPayloadFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ApplicationStateToPayloadFilterView>();
            // The entity picker view pairs with EntityPickerViewModel, whose filter name is the
            // class name as written, without "Filter".
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEntityPickerView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.EntityPickerView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IIntervalFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IntervalFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEventFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.EventFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IDimensionFromPropertyTypeFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.DimensionFromPropertyTypeFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IPayloadPropertyToPayloadViewFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.PayloadPropertyToPayloadViewFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IFlattenOutDimensionsFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.FlattenOutDimensionsFilterView>();
            // DynamicReportTemplateView and ReportTemplateFilterView are separate views with
            // separate view models. A change to one template editor does not carry over to the
            // other.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IDynamicReportTemplateView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.DynamicReportTemplateView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IImageFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ImageFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IStreamOperationsView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.StreamOperationsView>();
            // The clock view is paired with ClockFilterViewModel, which is also registered under
            // the filter name "ClockFilterViewModel".
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IClockFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ClockFilterView>();
            // DiagramViewModel uses this view for both graph and article-flow entities.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IDiagramView, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.DiagramView>();
            // IEditFilterView comes from View.Report.Filters, but its view model,
            // EditFilterViewModel, lives in ViewModel.Report and has no filter name. It is
            // therefore reachable only through its pairing.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEditFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.EditFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ICollapsibleDimensionFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.CollapsibleDimensionFilterView>();
            // The tree and canvas report-collection views are mapped side by side. Their filter
            // names differ in form: the tree uses its class name, while the canvas uses
            // "ReportCollectionCanvasView".
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportCollectionTreeView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ReportCollectionTreeView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportCollectionCanvasView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ReportCollectionCanvasView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IScrapReasonFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ScrapReasonFilterView>();
            // IScreenView is paired with ScreensViewModel, whose filter name is "ScreenViewModel".
            // Neither the view nor the key uses the plural form found in the class name.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IScreenView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ScreenView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReworkReasonFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ReworkReasonFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IMetricSelectionFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.MetricSelectionFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IIntervalMergerFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IntervalMergerFilterView>();
            // The print and save menu views are mapped like any filter view. Their view models
            // also carry filter names, so menus are built by name through the same
            // IFilterViewModel route as the data filters.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportPrintMenuView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ReportPrintMenuView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportSaveMenuView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ReportSaveMenuView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IAndonReasonFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.AndonReasonFilterView>();
            // SelectReportDataItemView belongs to SelectReportDataItemViewModel, which is the last
            // entry in the pairing list.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ISelectReportDataItemView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.SelectReportDataItemView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEntityCustomFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.EntityCustomFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IGroupEntityFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.GroupEntityFilterView>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IFormStatusFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.FormStatusFilterView>();
            // This is the last view mapping. The form-related views here and the group and custom
            // entity views just above match the first four named filter registrations below.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ILatestCompletedFormFieldFilterView, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.LatestCompletedFormFieldFilterView>();

            // These two are unnamed, so resolving IGridReportViewModel or IExternalSourceViewModel
            // directly gets them, apart from the named IFilterViewModel entries below. Like
            // everything here they are transient, so each route builds its own instance.
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.IGridReportViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.GridReportViewModel>();
            _container.RegisterType<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.IExternalSourceViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ExternalSourceViewModel>();
            // Each filter view model is registered under IFilterViewModel with a string name. That
            // name, not the class, is the key for Resolve<IFilterViewModel>(name). Names must stay
            // unique, because registering the same name again silently replaces the earlier
            // mapping. Every entry is named, so Unity's ResolveAll<IFilterViewModel> returns all
            // of them; an unnamed registration would be left out of it.
            _container.RegisterType<IFilterViewModel, LatestCompletedFormFieldFilterViewModel>("LatestCompletedFormFieldFilterViewModel");
            // GroupEntity, EntityCustom and FormStatus all use their exact class names as keys.
            // For these, a lookup built from the class name finds the registration.
            _container.RegisterType<IFilterViewModel, GroupEntityFilterViewModel>("GroupEntityFilterViewModel");
            _container.RegisterType<IFilterViewModel, EntityCustomFilterViewModel>("EntityCustomFilterViewModel");
            _container.RegisterType<IFilterViewModel, FormStatusFilterViewModel>("FormStatusFilterViewModel");
            // The key "FlattenOutDimensionIntervalsViewModel" differs from the class name, which
            // adds "Filter". Lookups must use this exact string.
            _container.RegisterType<IFilterViewModel, FlattenOutDimensionIntervalsFilterViewModel>("FlattenOutDimensionIntervalsViewModel");
            // The key equals the class name here. Callers of this filter can therefore derive the
            // key from the type name, which is not true for the few renamed keys noted nearby.
            _container.RegisterType<IFilterViewModel, DimensionFromPropertyTypeFilterViewModel>("DimensionFromPropertyTypeFilterViewModel");
            _container.RegisterType<IFilterViewModel, PayloadPropertyToPayloadViewFilterViewModel>("PayloadPropertyToPayloadViewFilterViewModel");
            // The key and the class name differ here: resolving "SingleDateFilterViewModel" yields
            // SinglePropertyFilterViewModel. Callers must use the string exactly as written, and
            // renaming the class does not change the key.
            _container.RegisterType<IFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.SinglePropertyFilterViewModel>("SingleDateFilterViewModel");
            // These two are written with full namespaces, but their keys are still just the bare
            // class names, so the qualification has no effect on lookup.
            _container.RegisterType<IFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.IntervalTimeFilterViewModel>("IntervalTimeFilterViewModel");
            _container.RegisterType<IFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.IntervalTimeDataSourceFilterViewModel>("IntervalTimeDataSourceFilterViewModel");
            _container.RegisterType<IFilterViewModel, GridFilterViewModel>("GridFilterViewModel");
            // This named entry and the unnamed IExternalSourceViewModel mapping above both build
            // ExternalSourceViewModel. Resolving by this key returns it typed only as
            // IFilterViewModel.
            _container.RegisterType<IFilterViewModel, ExternalSourceViewModel>("ExternalSourceViewModel");
            _container.RegisterType<IFilterViewModel, ExternalDestinationViewModel>("ExternalDestinationViewModel");
            // ReportTemplateFilterViewModel and TemplateFilterViewModel on the next line have
            // distinct keys and distinct views. Confusing the two names yields a different filter,
            // not an error.
            _container.RegisterType<IFilterViewModel, ReportTemplateFilterViewModel>("ReportTemplateFilterViewModel");
            _container.RegisterType<IFilterViewModel, TemplateFilterViewModel>("TemplateFilterViewModel");
            _container.RegisterType<IFilterViewModel, GroupByDimensionFilterViewModel>("GroupByDimensionFilterViewModel");
            _container.RegisterType<IFilterViewModel, SortByDimensionFilterViewModel>("SortByDimensionFilterViewModel");
            _container.RegisterType<IFilterViewModel, FirstOrDefaultFilterViewModel>("FirstOrDefaultFilterViewModel");
            // The OEE filter key is the class name as written, and its view pairing is among the
            // first ones after the layout views.
            _container.RegisterType<IFilterViewModel, OEEDataFilterViewModel>("OEEDataFilterViewModel");
            _container.RegisterType<IFilterViewModel, EnergyFilterViewModel>("EnergyFilterViewModel");
            _container.RegisterType<IFilterViewModel, ItemDataSourceFilterViewModel>("ItemDataSourceFilterViewModel");
            _container.RegisterType<IFilterViewModel, TimeLineFilterViewModel>("TimeLineFilterViewModel");
            // The Python script filter is mapped like any other. Nothing in this method configures
            // how its script is run.
            _container.RegisterType<IFilterViewModel, PythonScriptFilterViewModel>("PythonScriptFilterViewModel");
            _container.RegisterType<IFilterViewModel, PagerFilterViewModel>("PagerFilterViewModel");
            _container.RegisterType<IFilterViewModel, StopDataFilterViewModel>("StopDataFilterViewModel");
            _container.RegisterType<IFilterViewModel, ScrappedUnitsFilterViewModel>("ScrappedUnitsFilterViewModel");
            // The XAML and matrix filters both use their class names as keys and are paired with
            // their views further down.
            _container.RegisterType<IFilterViewModel, XamlFilterViewModel>("XamlFilterViewModel");
            _container.RegisterType<IFilterViewModel, MatrixFilterViewModel>("MatrixFilterViewModel");
            _container.RegisterType<IFilterViewModel, DimensionFilterViewModel>("DimensionFilterViewModel");
            // This is the one filter in the list whose view model comes from ViewModel.Report
            // rather than ViewModel.Report.Filters, which is why it is written in full. Its key is
            // still the bare class name.
            _container.RegisterType<IFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.ReportListFilterViewModel>("ReportListFilterViewModel");
            // The key "TimerTriggerViewModel" omits "Filter" that the class name carries, so
            // resolving by the class name finds nothing.
            _container.RegisterType<IFilterViewModel, TimerTriggerFilterViewModel>("TimerTriggerViewModel");
            _container.RegisterType<IFilterViewModel, StopReasonCommentListViewModel>("StopReasonCommentListViewModel");
            // TextItemViewModel is registered as a filter even though its name lacks "Filter", and
            // its key is the class name as written.
            _container.RegisterType<IFilterViewModel, TextItemViewModel>("TextItemViewModel");
            // MergeFilterViewModel and IntervalMergerFilterViewModel, registered further down, are
            // separate filters with separate keys and views.
            _container.RegisterType<IFilterViewModel, MergeFilterViewModel>("MergeFilterViewModel");
            _container.RegisterType<IFilterViewModel, TreeMapFilterViewModel>("TreeMapFilterViewModel");
            // This is the first of the three report-collection view models. Tree and canvas follow
            // further down with keys that do not share one pattern.
            _container.RegisterType<IFilterViewModel, ReportCollectionFilterViewModel>("ReportCollectionFilterViewModel");
            _container.RegisterType<IFilterViewModel, WebPageFilterViewModel>("WebPageFilterViewModel");
            _container.RegisterType<IFilterViewModel, StopReasonFilterViewModel>("StopReasonFilterViewModel");
            _container.RegisterType<IFilterViewModel, EntityTemplateFilterViewModel>("EntityTemplateFilterViewModel");
            // Text input and application-state-to-payload filters use their class names as keys.
            _container.RegisterType<IFilterViewModel, TextInputFilterViewModel>("TextInputFilterViewModel");
            _container.RegisterType<IFilterViewModel, ApplicationStateToPayloadFilterViewModel>("ApplicationStateToPayloadFilterViewModel");
            _container.RegisterType<IFilterViewModel, EntityPickerViewModel>("EntityPickerViewModel");
            _container.RegisterType<IFilterViewModel, IntervalFilterViewModel>("IntervalFilterViewModel");
            _container.RegisterType<IFilterViewModel, EventFilterViewModel>("EventFilterViewModel");
            // DynamicReportTemplateViewModel's key equals its class name, and it is paired with
            // IDynamicReportTemplateView below.
            _container.RegisterType<IFilterViewModel, DynamicReportTemplateViewModel>("DynamicReportTemplateViewModel");
            _container.RegisterType<IFilterViewModel, ImageFilterViewModel>("ImageFilterViewModel");
            _container.RegisterType<IFilterViewModel, StreamOperationsViewModel>("StreamOperationsViewModel");
            // The clock filter key matches its class, and the clock view is among the last filter
            // views mapped above.
            _container.RegisterType<IFilterViewModel, ClockFilterViewModel>("ClockFilterViewModel");
            _container.RegisterType<IFilterViewModel, CollapsibleDimensionFilterViewModel>("CollapsibleDimensionFilterViewModel");
            // The key "CollapsibleTimeFilterViewModel" maps to
            // CollapsibleIntervalTimeFilterViewModel. The view pairing further down uses the same
            // class with ICollapsibleTimeFilterView.
            _container.RegisterType<IFilterViewModel, CollapsibleIntervalTimeFilterViewModel>("CollapsibleTimeFilterViewModel");
            // The tree view model's key equals its class name, unlike the canvas entry that
            // follows.
            _container.RegisterType<IFilterViewModel, ReportCollectionTreeViewModel>("ReportCollectionTreeViewModel");
            // The key here is "ReportCollectionCanvasView", not the view-model class name, and
            // lookups must match it exactly.
            _container.RegisterType<IFilterViewModel, ReportCollectionCanvasViewModel>("ReportCollectionCanvasView");
            // ScrapReasonFilterViewModel sits beside the rework and andon reason filters. Each has
            // its own key and view, with no shared registration.
            _container.RegisterType<IFilterViewModel, ScrapReasonFilterViewModel>("ScrapReasonFilterViewModel");
            // The verbatim prefix changes nothing for this string. The key is "ScreenViewModel"
            // while the class is ScreensViewModel.
            _container.RegisterType<IFilterViewModel, ScreensViewModel>(@"ScreenViewModel");
            _container.RegisterType<IFilterViewModel, ReworkReasonFilterViewModel>("ReworkReasonFilterViewModel");
            _container.RegisterType<IFilterViewModel, MetricSelectionFilterViewModel>("MetricSelectionFilterViewModel");
            // IntervalMergerFilterViewModel is the first filter paired in the view list below,
            // right after the production-overview entry.
            _container.RegisterType<IFilterViewModel, IntervalMergerFilterViewModel>("IntervalMergerFilterViewModel");
            // The print and save menu view models are named filters, so code that resolves filters
            // by name can build them the same way as data filters.
            _container.RegisterType<IFilterViewModel, ReportPrintMenuViewModel>("ReportPrintMenuViewModel");
            _container.RegisterType<IFilterViewModel, ReportSaveMenuViewModel>("ReportSaveMenuViewModel");
            _container.RegisterType<IFilterViewModel, AndonReasonFilterViewModel>("AndonReasonFilterViewModel");
            // SelectReportDataItemViewModel is the last name in this block. Its key equals its
            // class name.
            _container.RegisterType<IFilterViewModel, SelectReportDataItemViewModel>("SelectReportDataItemViewModel");

            // ProductionOverviewFilterViewModel is a report filter and differs from
            // ProductionOverviewModel, which is paired with IProductionOverview below and has no
            // key here.
            _container.RegisterType<IFilterViewModel, ProductionOverviewFilterViewModel>("ProductionOverviewFilterViewModel");

            // ServiceLocator is the ViewModelLocator alias from the using list, built over the
            // same container. It is kept only in this local and used just for the
            // view-model-to-view pairings below. Most pairings pass an empty key; the entity-type
            // keyed editors further down are the exception.
            var serviceLocator = new ServiceLocator(_container);
            // ProductionOverviewModel is paired with IProductionOverview. It is not a report
            // filter and has no IFilterViewModel entry.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.ProductionOverview.ProductionOverviewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.ProductionOverview.IProductionOverview>("");
            // Every view model that has a filter name above also appears somewhere in this pairing
            // list; checking each named entry against the list confirms this. A new filter
            // therefore needs a line in both places, as well as its view mapping.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.IntervalMergerFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IIntervalMergerFilterView>("");
            // ReportSavePageViewModel comes from ViewModel.Report and its view from View.Report.
            // It has a pairing but no filter name.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.ReportSavePageViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.IReportSavePageView>("");
            serviceLocator.Register<DimensionFromPropertyTypeFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IDimensionFromPropertyTypeFilterView>("");

            // These six use the three-type overload with IDetailsViewModel and key each pairing by
            // the ToString() text of an RSEntityTypes member instead of an empty string. Several
            // entity types share one editor: report templates, block-flag and release-flag
            // templates and screen component models all get ReportEditorViewModel with
            // IReportEditorView. Each entity type is listed on its own, and nothing here covers a
            // member that is not listed.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel.IDetailsViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.ReportEditorViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IReportEditorView>(RSEntityTypes.RSReportTemplate.ToString());
            // The block-flag template key reuses the editor pair from the report-template line
            // above. The two entries differ only in their RSEntityTypes key.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel.IDetailsViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.ReportEditorViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IReportEditorView>(RSEntityTypes.RSBlockFlagReportTemplate.ToString());
            // Release-flag templates get the same editor classes again under their own key. Each
            // key is computed from ToString() at registration, so lookups must produce identical
            // text.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel.IDetailsViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.ReportEditorViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IReportEditorView>(RSEntityTypes.RSReleaseFlagReportTemplate.ToString());
            // Graph and article-flow entities both get DiagramViewModel with IDiagramView, so a
            // change to that pair affects both.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel.IDetailsViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.DiagramViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IDiagramView>(RSEntityTypes.RSGraph.ToString());
            // The space before the argument list is only formatting. The call is the same
            // three-type Register as its neighbours, and the key comes from RSArticleFlow.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel.IDetailsViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.DiagramViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IDiagramView> (RSEntityTypes.RSArticleFlow.ToString());
            // Screen component models also open in ReportEditorViewModel, even though they are
            // listed after the two diagram entries. Order within this block has no effect because
            // every key is different.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel.IDetailsViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.ReportEditorViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IReportEditorView>(RSEntityTypes.RSScreenComponentModel.ToString());

            serviceLocator.Register<DimensionFromPropertyTypeFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IDimensionFromPropertyTypeFilterView>("");
            // This pairs the payload-property-to-payload-view filter with its view. Its filter
            // name above equals the class name.
            serviceLocator.Register<PayloadPropertyToPayloadViewFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IPayloadPropertyToPayloadViewFilterView>("");
            // The view interface says FlattenOutDimensions, the view model says
            // FlattenOutDimensionIntervals, and the filter key above differs from both. A rename
            // must keep all three in step.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.FlattenOutDimensionIntervalsFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IFlattenOutDimensionsFilterView>("");

            // The layout view models, like the report-view, editor, save-page, diagram and
            // edit-filter ones, get a view pairing but no named IFilterViewModel entry. They are
            // therefore not among the filters that can be resolved by name.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout.GridLayoutViewModel,ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout.IGridLayoutView>("");
            // LayoutEditorViewModel and GridLayoutViewModel are paired only here. Neither has a
            // filter name, so they cannot be resolved through IFilterViewModel.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout.LayoutEditorViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout.ILayoutEditorView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.OEEDataFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IOEEDataFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.EnergyFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEnergyFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ItemDataSourceFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IItemDataSourceFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.TimeLineFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITimeLineFilterView>("");
            // This pairs the filter version of the production overview with its view from
            // View.Report.Filters, not with the IProductionOverview view used at the head of the
            // list.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ProductionOverviewFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IProductionOverviewFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.PythonScriptFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IPythonScriptFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.PagerFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IPagerFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.StopDataFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IStopDataFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ScrappedUnitsFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IScrappedUnitsFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.XamlFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IXamlFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.MatrixFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IMatrixFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ReportTemplateFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportTemplateFilterView>("");
            // ReportListFilterViewModel comes from ViewModel.Report while its view comes from
            // View.Report.Filters. The two halves of a pairing need not follow the same namespace
            // pattern.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.ReportListFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportListFilterView>("");
            // TimerTriggerFilterViewModel is paired with its view here by class, while name lookup
            // must use "TimerTriggerViewModel".
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.TimerTriggerFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITimerTriggerFilterView>("");
            // TimeFilterViewModel gets a view here but has no named IFilterViewModel entry, so it
            // cannot be resolved by filter name.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.TimeFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.ITimeFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.MergeFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IMergeFilterView>("");
            // GridReportViewModel is mapped unnamed to IGridReportViewModel before the filter
            // list. This pairing ties the same class to IGridReportView.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.GridReportViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IGridReportView>("");
            // Besides its four entity-type keys above, ReportEditorViewModel gets this empty-key
            // pairing. It is the only editor entry written with two types instead of going through
            // IDetailsViewModel.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.ReportEditorViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IReportEditorView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.DimensionFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IDimensionFilterView> ("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.GroupEntityFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IGroupEntityFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.EntityCustomFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEntityCustomFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.LatestCompletedFormFieldFilterViewModel , ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ILatestCompletedFormFieldFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.FormStatusFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IFormStatusFilterView>("");
            // The view model whose filter key is "SingleDateFilterViewModel" is paired here by
            // class with ISinglePropertyFilterView.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.SinglePropertyFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ISinglePropertyFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.IntervalTimeFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IIntervalTimeFilterView> ("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.IntervalTimeDataSourceFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IIntervalTimeDataSourceFilterView> ("");
            // GridFilterViewModel is paired with IGridFilterView, not with the grid-report view
            // used by GridReportViewModel.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.GridFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IGridFilterView>("");
            // ExternalSourceViewModel gets its view here. The instances built through the
            // interface mapping and through the filter name are both of this class.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ExternalSourceViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IExternalSourceView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ExternalDestinationViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IExternalDestinationView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.GroupByDimensionFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IGroupByDimensionFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.SortByDimensionFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ISortByDimensionFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.TemplateFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITemplateFilterView >("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.EntityTemplateFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEntityTemplateFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.FirstOrDefaultFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IFirstOrDefaultFilterView>("");
            // ReportViewViewModel has no filter name, so this pairing is its only registration in
            // the method.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.ReportViewViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IReportViewView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.TextItemViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITextItemView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.TreeMapFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITreeMapFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.StopReasonCommentListViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IStopReasonCommentListView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ReportCollectionFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportCollectionFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.WebPageFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IWebPageFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ApplicationStateToPayloadFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IApplicationStateToPayloadFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.StopReasonFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IStopReasonFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.TextInputFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ITextInputFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.EntityPickerViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEntityPickerView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.IntervalFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IIntervalFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.EventFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEventFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.DynamicReportTemplateViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IDynamicReportTemplateView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ImageFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IImageFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.StreamOperationsViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IStreamOperationsView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ClockFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IClockFilterView>("");
            // DiagramViewModel also has an empty-key two-type pairing, in addition to its graph
            // and article-flow entries above.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.DiagramViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report.IDiagramView>("");
            // EditFilterViewModel is paired but has no filter name, so it cannot be built through
            // the named IFilterViewModel route.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.EditFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IEditFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.CollapsibleDimensionFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ICollapsibleDimensionFilterView>("");
            // The view model registered under "CollapsibleTimeFilterViewModel" is paired by class
            // with ICollapsibleTimeFilterView, the view mapped near the start of the view list.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.CollapsibleIntervalTimeFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ICollapsibleTimeFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ReportCollectionTreeViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportCollectionTreeView>("");
            // The canvas view model is paired by class here, while its filter key above is the
            // view-like string "ReportCollectionCanvasView".
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ReportCollectionCanvasViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportCollectionCanvasView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ScrapReasonFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IScrapReasonFilterView>("");
            // ScreensViewModel, reached by the key "ScreenViewModel", is paired with IScreenView.
            // Class, key and view use three spellings.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ScreensViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IScreenView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ReworkReasonFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReworkReasonFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.MetricSelectionFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IMetricSelectionFilterView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ReportPrintMenuViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportPrintMenuView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.ReportSaveMenuViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IReportSaveMenuView>("");
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.AndonReasonFilterViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.IAndonReasonFilterView>("");
            // This is the final pairing, and the method returns after it. There is no closing
            // step, so the container holds all of the mappings above only if every call succeeded.
            serviceLocator.Register<ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.SelectReportDataItemViewModel, ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters.ISelectReportDataItemView>("");
        }
    }
}
