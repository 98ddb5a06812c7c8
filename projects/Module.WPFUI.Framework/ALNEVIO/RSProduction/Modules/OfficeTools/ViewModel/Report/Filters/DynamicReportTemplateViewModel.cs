/*
 * Embeds another grid report, chosen at run time by a Python expression, inside this filter. It
 * passes this filter's input source into that report and exposes the report's output as its own
 * filtered source. ApplyFilter runs the script; when the result is a report view or template proxy
 * item, SetReport resolves a GridReportViewModel through the dispatcher helper. It then wires the
 * report's ExternalSourceViewModel and ExternalDestinationViewModel filters as input and output
 * and subscribes to their events. Filter-setting overrides for each embedded report are kept as
 * XML keyed by report Guid, parsed when ReportSettingsString is set and rebuilt from the current
 * report's dirty filters when it is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class DynamicReportTemplateViewModel : FilterViewModelBase
    {

        /// <summary>
        /// Kept in fields so the same delegate instances that were subscribed can later be
        /// unsubscribed in DetachEventHandlers.
        /// </summary>
        private PropertyChangedEventHandler filterModelPropChangedHandler;
        private EventHandler<FilteredSourceChangedArgs> outputChangedHandler;

        /// <summary>
        /// Guid of the embedded report currently loaded; Guid.Empty means none. SetReport skips
        /// reloading when the script yields this same ID again.
        /// </summary>
        private Guid CachedReportGuid = Guid.Empty;
        private string _reportSettingsString = "";
        /// <summary>
        /// One entry per report Guid, each value a complete Report element serialized as a string.
        /// </summary>
        Dictionary<Guid, string> ReportSettings = new Dictionary<Guid, string>();
        RSPythonString _getReportScript = new RSPythonString();
        private bool readyToResolve;
        IDispatcherHelper _dispatcherHelper;

        public DynamicReportTemplateViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context, false)
        {
            filterModelPropChangedHandler = new PropertyChangedEventHandler(filterModel_PropertyChanged);
            outputChangedHandler = new EventHandler<FilteredSourceChangedArgs>(output_FilteredSourceChanged);

            _dispatcherHelper = dispatcherHelper;

            // A newly created backend item starts at 400 by 300 with no border or padding.
            if (HasBackend && BackendInstance.IsNew)
            {
                Width = 400;
                Height = 300;
                BorderThickness = new Thickness(0);
                Padding = new Thickness(0);
            }

            reportContainer = new Grid();

            if (item != null && !item.IsNew && item.EntityTypeID != System.Guid.Empty)
            {
                ParseSettings(((dynamic)item).DefaultSettings);
            }
        }

        /// <summary>
        /// Returns an empty list rather than null when no report is embedded.
        /// </summary>
        public List<PrintObject> PrintableObjects
        {
            get
            {
                if (_report == null)
                {
                    return new List<PrintObject>();
                }

                return _report.PrintableObjects;
            }
        }


        protected override void Dispose(bool disposing)
        {
            DisposeReport();

            base.Dispose(disposing);
        }

        /// <summary>
        /// DetachEventHandlers dereferences _report, so it runs only inside this null check. Input
        /// and output are filters of the disposed report and are cleared with it. CachedReportGuid
        /// is reset in every case, so a later SetReport reloads even the same report.
        /// </summary>
        private void DisposeReport()
        {
            if (_report != null)
            {
                DetachEventHandlers();

                _report.Dispose();
                _report = null;
                output = null;
                input = null;
            }
            CachedReportGuid = Guid.Empty;
        }



        //Filter input
        FilterViewModelBase input;

        //Filter output
        FilterViewModelBase output;

        //Filter preview
        bool _previewTemplate;

        public bool RenderSubReport
        {
            get
            {
                if (Context == null)
                    return false;

                // True at run time; in design mode only when template preview is on.
                return !Context.DesignTimeMode || _previewTemplate;
            }
        }

        protected override void PopupServiceAttached()
        {
            base.PopupServiceAttached();

            // Propagates a popup service attached after the report was loaded; SetReport does the
            // same for reports loaded afterwards.
            if (_report != null && _report.Filters != null)
            {
                _report.Filters.ForEach(x => { x.PopupService = PopupService; });
            }
        }

        GridReportViewModel _report;
        Grid reportContainer;

        /// <summary>
        /// Must stay mirrored by DetachEventHandlers, or a disposed report would keep calling into
        /// this model.
        /// </summary>
        private void AttachEventHandlers()
        {
            if (_report != null)
            {
                _report.PropertyChanged += filterModelPropChangedHandler;

                if (output != null)
                {
                    output.FilteredSourceChanged += outputChangedHandler;
                }
            }
        }

        private void DetachEventHandlers()
        {
            _report.PropertyChanged -= filterModelPropChangedHandler;

            if (output != null)
            {
                output.FilteredSourceChanged -= outputChangedHandler;
            }
        }

        /// <summary>
        /// Mirrors the embedded report's busy and dirty state. A dirty change also announces
        /// ReportSettingsString, because its getter rebuilds the XML from dirty filters.
        /// </summary>
        private void filterModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                IsBusy = _report.IsBusy;
                NotifyPropertyChangedGUI(() => IsBusy);
                NotifyPropertyChangedGUI(() => BusyIndicatorActive);
            }
            if (e.PropertyName == "IsDirty")
            {
                IsDirty = _report.IsDirty;

                NotifyPropertyChangedGUI(() => ReportSettingsString);
            }
        }

        private void output_FilteredSourceChanged(object sender, FilteredSourceChangedArgs e)
        {
            // The output's change event may be raised off the UI thread, so the filter is
            // re-executed through the dispatcher helper.
            _dispatcherHelper.Invoke(() => { ExecuteFilter(); });
        }

        /// <summary>
        /// Yields at most one element, the embedded report.
        /// </summary>
        internal IEnumerable<GridReportViewModel> ChildReportViewModels
        {
            get
            {
                if (_report == null)
                    return Enumerable.Empty<GridReportViewModel>();

                return new[] { _report };
            }
        }


        public override IEnumerable<ReportDataItem> FilteredSource
        {
            get
            {
                // Null when no report is embedded or the report has no
                // ExternalDestinationViewModel filter.
                return output != null ? output.FilteredSource : null;
            }
        }

        /// <summary>
        /// Input source passed on to the embedded report.
        /// </summary>
        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                return base.Source;
            }

            set
            {
                // Forwards the new source into the embedded report's external source filter;
                // SetReport does the same for a report loaded later.
                if (input != null)
                {
                    input.Source = value;
                }

                base.Source = value;
            }
        }

        /// <summary>
        /// Grid view of the embedded report.
        /// </summary>
        public Grid ReportView
        {
            get
            {
                if (_report != null)
                    return _report.GridView;

                return null;
            }
        }


        public override String Name
        {
            get
            {
                return "Dynamic report template";
            }
        }

        void CacheReportSettings()
        {

            // The dictionary is replaced before parsing, so an empty string clears all stored
            // overrides.
            ReportSettings = new Dictionary<Guid, string>();
            if (!string.IsNullOrEmpty(_reportSettingsString))
            {
                try
                {
                    // Expects a root element whose Report children carry a Guid attribute;
                    // children whose Guid does not parse are skipped.
                    XElement settings = XElement.Parse(_reportSettingsString);
                    IEnumerable<XElement> reports = settings.Elements("Report");
                    foreach (XElement element in reports)
                    {
                        Guid id;
                        if (Guid.TryParse(element.Attribute("Guid").Value, out id))
                        {
                            ReportSettings.Add(id, element.ToString());
                        }
                    }


                }
                catch (Exception e)
                {
                    // Any exception is logged, and whatever entries were added before it remain.
                    env?.Log?.Error("While caching report settings", e, "DynamicReportTemplateViewModel::CacheReportSettings");
                }
            }
        }



        internal override bool HasPendingNestedReports
        {
            get
            {
                // Nested content counts as pending only after OnReportLoaded, while no report is
                // embedded and before ApplyFilter has run once.
                if (!_onReportLoadedForRender)
                {
                    return false;
                }

                if (ChildReportViewModels.Any())
                {
                    return false; // nested printing is handled through ChildReportViewModels instead
                }

                return !_applyFilterRan;
            }
        }

        internal override void OnReportLoaded()
        {
            _onReportLoadedForRender = true;
            base.OnReportLoaded();
        }

        private bool _onReportLoadedForRender;
        private bool _applyFilterRan; // Set to true after first execution of ApplyFilter

        /// <summary>
        /// Report settings string.
        /// </summary>
        [FilterSetting]
        [Category("Data")]
        public string ReportSettingsString
        {
            get
            {
                // The getter also updates ReportSettings. For example, with report A loaded and
                // filters F1 and F2 dirty, A's entry becomes a Report element for A holding a
                // FilterSetting for F1 and one for F2. Entries for other reports stay as they
                // were. Everything is wrapped in ChangedReports and reparsed, which reformats the
                // XML and throws if any fragment is malformed.
                string collectionString = "<ChangedReports>";

                if (_report != null && CachedReportGuid != Guid.Empty && _report.IsDirty)
                {
                    ReportSettings.Remove(CachedReportGuid);
                    string collSetting = "<Report Guid=\"" + CachedReportGuid.ToString() + "\">";

                    // Only filters with a backend are saved, since the backend ID is the key that
                    // identifies the filter.
                    _report.Filters.Where(x => (x.IsDirty && x.HasBackend)).ToList()
                   .ForEach(x =>
                   {
                       collSetting += "<FilterSetting Guid=\"" + x.BackendInstance.ID.ToString() + "\">";
                       collSetting += x.GetSettingsString();
                       collSetting += "</FilterSetting>";
                   });

                    collSetting += "</Report>";
                    ReportSettings[CachedReportGuid] = collSetting;
                }
                foreach (Guid key in ReportSettings.Keys)
                {
                    collectionString += ReportSettings[key];
                }
                collectionString += "</ChangedReports>";

                return XElement.Parse(collectionString).ToString();
            }
            set
            {
                // Re-parsing happens only when the string actually changes.
                if (_reportSettingsString != value)
                {
                    _reportSettingsString = value;
                    CacheReportSettings();
                }
            }
        }


        public string CurrentReportTypeName { get; set; }

        /// <summary>
        /// Takes a dynamic item because it comes from the script result. Items that are not
        /// IRSProxyItem are ignored.
        /// </summary>
        private void SetReport(dynamic reportItem)
        {
            if (reportItem is IRSProxyItem)
            {
                if (reportItem.ID == CachedReportGuid)
                {
                    return;
                }

                // Saved overrides for this report, if any, are handed to the new report so it
                // starts with those filter settings.
                string overrideSettings = "";
                if (ReportSettings.ContainsKey(reportItem.ID))
                {
                    overrideSettings = ReportSettings[reportItem.ID];
                }

                if (reportItem.EntityTypeID == RSEntityTypes.RSReportView || reportItem.EntityTypeID == RSEntityTypes.RSReportTemplate)
                {
                    _dispatcherHelper.Invoke(() =>
                    {
                        // The previous report is disposed first so its event handlers are detached
                        // before the fields are replaced.
                        if (CachedReportGuid != Guid.Empty)
                        {
                            DisposeReport();
                        }

                        // The report is resolved from the Unity container with this filter's
                        // parameters, without a toolbar.
                        _report = container.Resolve<GridReportViewModel>(
                            new ParameterOverride("reportViewItem", reportItem),
                            new ParameterOverride("useToolBar", false),
                            new ParameterOverride("overrideInitialSettingsString", overrideSettings),
                                   new ParameterOverride("parameters", this.Parameters));
                        CachedReportGuid = reportItem.ID;
                        NotifyPropertyChanged(() => ReportView);
                        NotifyPropertyChanged(() => PrintableObjects);
                        if (_report != null && _report.Filters != null)
                        {
                            // Matches exact types only; subclasses of these filters are not picked
                            // up.
                            output = _report.Filters.FirstOrDefault(x => x.GetType() == typeof(ExternalDestinationViewModel));
                            input = _report.Filters.FirstOrDefault(x => x.GetType() == typeof(ExternalSourceViewModel));

                            if (input != null)
                            {
                                // Hands the current input to the new report immediately rather
                                // than waiting for the next Source assignment.
                                input.Source = Source;
                            }

                            _report.Filters.ForEach(x => { x.PopupService = this.PopupService; });
                            AttachEventHandlers();
                        }

                    });
                }

                // In design mode the report's caption is shown as the current report type.
                if (Context != null && Context.DesignTimeMode)
                {
                    CurrentReportTypeName = reportItem.Caption;
                    NotifyPropertyChangedGUI(() => CurrentReportTypeName);
                }
            }

        }

        /// <summary>
        /// Evaluates the script with this view model as its context. Results that are not report
        /// template or report view proxy items are ignored, leaving the current report in place;
        /// exceptions are logged.
        /// </summary>
        void ExecuteScript()
        {
            if (!string.IsNullOrEmpty(GetReportScript.Value))
            {
                try
                {

                    dynamic res = python.ExecuteExpression(this.GetReportScript.Value, (this));
                    if (res is IRSProxyItem && (res.EntityTypeID == RSEntityTypes.RSReportTemplate || res.EntityTypeID == RSEntityTypes.RSReportView))
                    {

                        this.SetReport(res);
                    }
                }
                catch (Exception e)
                {
                    this.env.Log.Error(e.Message, "ExecuteScript");
                }
            }
        }

        protected override void ApplyFilter()
        {
            ExecuteScript();
            // Set even when the script fails or returns nothing usable, which ends
            // HasPendingNestedReports.
            _applyFilterRan = true;
        }

        /// <summary>
        /// Report script.
        /// </summary>
        [FilterSetting]
        [Category("Data")]
        public DataRepositoryShared.RSPythonString GetReportScript
        {
            get
            {
                return _getReportScript;
            }
            set
            {
                if (_getReportScript != value)
                {
                    _getReportScript = value;

                    // In design mode a changed script runs at once, so the designer shows the
                    // report it selects.
                    if (Context != null && Context.DesignTimeMode)
                    {
                        ExecuteFilter();
                    }

                    NotifyPropertyChangedGUI(() => GetReportScript);
                }
            }
        }
    }
}
