/*
 * Embeds another report template as a nested report inside this filter. Once a template is
 * selected, it resolves a GridReportViewModel for it and looks up that report's
 * ExternalSourceViewModel and ExternalDestinationViewModel filters; Source is forwarded to the
 * first, and FilteredSource is read from the second. Resolution waits until OnReportLoaded sets
 * readyToResolve, and then happens when ReportView is read or when SelectedTemplate or
 * PreviewTemplate change while rendering is enabled. The nested report's busy and dirty state flow
 * back through PropertyChanged, and a change on the destination re-runs ExecuteFilter. Nested
 * filter settings are kept as an XML string keyed by template ID and handed back when that
 * template is resolved again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Common.Interfaces;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Microsoft.Practices.Unity;
using SLPropertyGrid;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ReportTemplateFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Created once in the constructor and used both to subscribe and to unsubscribe on the
        /// nested report and its destination filter.
        /// </summary>
        PropertyChangedEventHandler parentFilterPropChangedHandler;
        EventHandler<FilterViewModelBase.FilteredSourceChangedArgs> outputChangedHandler;

        #region pvt fields

        ILog log;
        /// <summary>
        /// Set only by OnReportLoaded; until then ReportView returns null and turning on
        /// PreviewTemplate does not resolve a report.
        /// </summary>
        bool readyToResolve;
        IRSProxyItem _selectedTemplate;
        /// <summary>
        /// The nested report's source and destination filters; both are null whenever no report is
        /// resolved or the filter type is absent.
        /// </summary>
        FilterViewModelBase input;
        FilterViewModelBase output;
        bool _previewTemplate;
        GridReportViewModel _report;
        /// <summary>
        /// Settings as XML; an empty value means nothing is passed to the nested report as its
        /// initial settings.
        /// </summary>
        string _reportTemplateSettings = "";
        /// <summary>
        /// Each value is appended as raw XML inside the root element whenever
        /// ReportTemplateSettings is read.
        /// </summary>
        Dictionary<Guid, string> deviantSettings = new Dictionary<Guid, string>();
        Grid reportContainer;
        private bool _onReportLoadedForRender;


        #endregion


        public ReportTemplateFilterViewModel(IUnityContainer container, Framework.Infrastructure.Threading.IDispatcherHelper dispatcherHelper, IRSProxyItem item,
         RenderContext context) : base(container, dispatcherHelper, item, context, false)
        {
            parentFilterPropChangedHandler = new PropertyChangedEventHandler(filterModel_PropertyChanged);
            outputChangedHandler = new EventHandler<FilterViewModelBase.FilteredSourceChangedArgs>(output_FilteredSourceChanged);

            log = container.Resolve<ILog>();
            // Only a newly created backend gets the default size and zero border and padding.
            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    Width = 400;
                    Height = 300;
                    BorderThickness = new System.Windows.Thickness(0);
                    Padding = new System.Windows.Thickness(0);
                }
            }

            reportContainer = new Grid();

            // Saved items pass their DefaultSettings to ParseSettings through a dynamic call.
            if (item is IRSProxyItem && !item.IsNew && item.EntityTypeID != Guid.Empty)
            {
                ParseSettings(((dynamic)item).DefaultSettings);
            }
        }

        public List<PrintObject> PrintableObjects
        {
            get
            {
                // Returns an empty list rather than null when no nested report exists.
                if (_report != null)
                {
                    return _report.PrintableObjects;
                }
                return new List<PrintObject>();
            }
        }

        [SLPropertyGrid.Browsable(false)]
        public IEnumerable<IRSProxyItem> AvailableReportTemplates
        {
            get
            {
                return model.GetItems(DataRepositoryShared.RSEntityTypes.RSReportTemplate, true).OrderBy(x => (x.Caption));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The nested report is released before the base class disposes.
            DisposeReport();
            base.Dispose(disposing);
        }

        private void DisposeReport()
        {
            if (_report != null)
            {
                // Handlers are removed before disposal, so the disposed report no longer calls
                // back into this filter.
                DetachEventHandlers();

                _report.Dispose();
                _report = null;

                // With these cleared, Source and FilteredSource return null.
                output = null;
                input = null;
            }
        }

        public bool RenderSubReport
        {
            get
            {
                // True at run time; in design mode only while previewing; always false without a
                // Context.
                return Context != null && (!Context.DesignTimeMode || _previewTemplate);
            }
        }

        public bool PreviewTemplate
        {
            get
            {
                return _previewTemplate;
            }
            set
            {
                if (_previewTemplate != value)
                {
                    _previewTemplate = value;
                    // Turning preview on resolves only once loaded; otherwise an existing report
                    // is disposed. If preview is turned on before loading, ReportView resolves the
                    // report later.
                    if (_previewTemplate == true && readyToResolve)
                    {
                        ResolveSelectedTemplate();
                    }
                    // Not rendering it.
                    else if (_report != null)
                    {
                        DisposeReport();
                    }

                    NotifyPropertyChangedGUI(() => ReportView);
                    NotifyPropertyChangedGUI(() => PreviewTemplate);
                    NotifyPropertyChangedGUI(() => RenderSubReport);

                }
            }
        }

        [FilterSetting]
        public IRSProxyItem SelectedTemplate
        {
            get
            {
                return _selectedTemplate;
            }
            set
            {
                if (_selectedTemplate != value)
                {
                    _selectedTemplate = value;
                    NotifyPropertyChangedGUI(() => SelectedTemplate);

                    // A new selection replaces the report at once while rendering is enabled.
                    if (RenderSubReport)
                    {
                        ResolveSelectedTemplate();
                        NotifyPropertyChangedGUI(() => ReportView);
                    }
                }
            }
        }

        void ResolveSelectedTemplate()
        {
            if (_report != null)
            {
                DisposeReport();
            }

            if (_selectedTemplate != null)
            {
                var settingsStr = "";

                // Stored settings are reused only if their root Guid attribute equals the selected
                // template's ID. For example, settings saved for template A are dropped when
                // template B is selected, so B starts with an empty settings string.
                if (!string.IsNullOrEmpty(_reportTemplateSettings))
                {
                    var setting = XElement.Parse(_reportTemplateSettings);

                    var guid = Guid.Empty;

                    if (Guid.TryParse(setting.Attribute("Guid").Value, out guid))
                    {
                        if (guid == _selectedTemplate.ID)
                            settingsStr = _reportTemplateSettings;
                    }
                }

                // Unity matches these overrides by constructor parameter name, so the names must
                // match GridReportViewModel's constructor.
                _report = container.Resolve<GridReportViewModel>(
                    new ParameterOverride("reportViewItem", _selectedTemplate),
                    new ParameterOverride("useToolBar", false),
                    new ParameterOverride("overrideInitialSettingsString", settingsStr),
                    new ParameterOverride("parameters", Parameters),
                    new ParameterOverride("context", Context)
                );

            }

            // Cleared even when no template is selected, so stale filters from a disposed report
            // are never used.
            output = null;
            input = null;

            if (_report != null && _report.Filters != null)
            {

                // GetType equality picks only these exact types, not subclasses; if several match,
                // the first is taken.
                output = _report.Filters.FirstOrDefault(x => x.GetType() == typeof(ExternalDestinationViewModel));
                input = _report.Filters.FirstOrDefault(x => x.GetType() == typeof(ExternalSourceViewModel));

                // Nested filters share this filter's popup service.
                _report.Filters.ForEach(x => x.PopupService = PopupService);
                AttachEventHandlers();
            }
        }

        protected override void PopupServiceAttached()
        {
            base.PopupServiceAttached();

            // The popup service can arrive after the report is resolved, so it is handed to the
            // existing nested filters here.
            if (_report != null && _report.Filters != null)
            {
                _report.Filters.ForEach(x => x.PopupService = PopupService);
            }
        }

        private void AttachEventHandlers()
        {
            if (_report != null)
            {
                _report.PropertyChanged += parentFilterPropChangedHandler;
                if (output != null)
                {
                    output.FilteredSourceChanged += outputChangedHandler;
                }
            }
        }

        private void DetachEventHandlers()
        {
            // Called only from DisposeReport, which has already checked that _report is not null.
            _report.PropertyChanged -= parentFilterPropChangedHandler;
            if (output != null)
            {
                output.FilteredSourceChanged -= outputChangedHandler;
            }
        }


        /// <summary>
        /// Mirrors IsBusy and IsDirty from the nested report onto this filter; exceptions while
        /// copying busy state are ignored.
        /// </summary>
        void filterModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(IsBusy))
                {
                    // The base property is set and then notified explicitly, together with
                    // BusyIndicatorActive.
                    base.IsBusy = _report.IsBusy;
                    NotifyPropertyChangedGUI(() => IsBusy);
                    NotifyPropertyChangedGUI(() => BusyIndicatorActive);
                }
            }
            catch (Exception)
            {
            }

            if (e.PropertyName == nameof(IsDirty))
            {
                this.IsDirty = _report.IsDirty;
                NotifyPropertyChangedGUI(() => IsDirty);
            }
        }

        void output_FilteredSourceChanged(object sender, FilterViewModelBase.FilteredSourceChangedArgs e)
        {
            // ExecuteFilter runs through dispatcherHelper.Invoke rather than directly on the
            // thread that raised the event.
            dispatcherHelper.Invoke(delegate
            {
                ExecuteFilter();
            });
        }

        internal IEnumerable<GridReportViewModel> ChildReportViewModels
        {
            get
            {
                // Holds at most one report, the current nested one.
                if (_report == null)
                    return Enumerable.Empty<GridReportViewModel>();
                return new[] { _report };
            }
        }

        public override IEnumerable<ReportDataItem> FilteredSource
        {
            get
            {
                // Reads the result of the nested report's destination filter; null when no
                // destination exists.
                if (output != null)
                    return output.FilteredSource;
                return null;
            }
        }

        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                if (input != null)
                    return input.Source;
                return null;
            }
            set
            {
                // Assignments are dropped silently when there is no nested source filter.
                if (input != null)
                    input.Source = value;
            }
        }

        public override List<FilterViewModelBase> GetChildren()
        {
            // Only the source filter is reported as a child; the destination is not.
            var children = new List<FilterViewModelBase>();
            if (input != null)
            {
                children.Add(input);
            }
            return children;
        }

        public Grid ReportView
        {
            get
            {
                // Lazy resolution: the first read after loading creates the report if rendering is
                // enabled.
                if (RenderSubReport && readyToResolve)
                {
                    if (_report == null)
                    {
                        ResolveSelectedTemplate();
                    }

                    if (_report != null)
                    {
                        return _report.GridView;
                    }
                    else
                    {
                        return null;
                    }
                }
                return null;
            }
        }

        public override string Name
        {
            get
            {
                // A fixed display name, independent of the selected template.
                return "Report Template";
            }
        }

        [FilterSetting]
        public string ReportTemplateSettings
        {
            get
            {
                // Without a report the Guid stays Guid.Empty, and no nested filter settings are
                // written.
                var guid = Guid.Empty;
                if (_report != null)
                {
                    guid = _selectedTemplate.ID;
                }

                var setting = "<ReportTemplateSettings Guid=\"" + guid.ToString() + "\">";
                if (_report != null)
                {
                    // Only dirty nested filters that have a backend are written. For example, two
                    // such filters with IDs id1 and id2 give a FilterSetting element for id1 and
                    // one for id2, each wrapping that filter's GetSettingsString output.
                    if (_report.IsDirty == true)
                    {
                        _report.Filters.Where(x => x.IsDirty == true && x.HasBackend == true).ToList().ForEach(x =>
                        {
                            setting += "<FilterSetting Guid=\"" + x.BackendInstance.ID.ToString() + "\">";
                            setting += x.GetSettingsString();
                            setting += "</FilterSetting>";
                        });
                    }
                }

                foreach (var s in deviantSettings.Keys)
                {
                    setting += deviantSettings[s];
                }
                setting += "</ReportTemplateSettings>";
                // Parsing normalizes the XML and throws if any fragment is malformed. The getter
                // also caches the result, so a later ResolveSelectedTemplate reuses what was read
                // last.
                _reportTemplateSettings = XElement.Parse(setting).ToString();
                return _reportTemplateSettings;
            }
            set
            {
                // Notification is raised only when the string actually changes.
                if (string.Compare(_reportTemplateSettings, value) != 0)
                {
                    _reportTemplateSettings = value;
                    NotifyPropertyChangedGUI(() => ReportTemplateSettings);
                }
            }
        }

        internal override bool HasPendingNestedReports
        {
            get
            {
                // False until the report has loaded. After that, it is true only while a template
                // is selected but no nested report has been resolved.
                if (!_onReportLoadedForRender)
                    return false;

                // ChildReportViewModels is non-empty exactly when _report is set, so this branch
                // is the same as checking for an existing report.
                if (this.ChildReportViewModels.Any())
                    return false;
                else
                    return _selectedTemplate != null && _report == null;
            }
        }

        internal override void OnReportLoaded()
        {
            // The flag is set before the notification, so a binding that re-reads ReportView can
            // resolve the report.
            readyToResolve = true;
            NotifyPropertyChangedGUI(() => ReportView);

            _onReportLoadedForRender = true;

            base.OnReportLoaded();
        }

        /// <summary>
        /// Left empty: data is filtered inside the nested report, and FilteredSource reads the
        /// destination filter's result.
        /// </summary>
        protected override void ApplyFilter()
        {
        }
    }
}
