/*
 * Renders the items of a report filter's source through a XAML template that the user picks from
 * graph-content items. The constructor loads those items, sorted by name, into AvailableTemplates
 * and installs a graph builder. ApplyFilter rebuilds GraphItems from Source through the dispatcher
 * helper, then raises change notifications so bound views re-read TemplateView. TemplateView
 * parses the selected template's XAML into a UserControl and caches it together with its XAML
 * text, so it parses again only when that text changes. If nothing is selected, or Source is null
 * or empty while DisableIfSourceIsNull is set, an empty transparent control is returned instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Framework.UI.Services;

using Microsoft.Practices.Unity;

using SLPropertyGrid;

using System.Windows.Controls;

using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class TemplateFilterViewModel : FilterCommandViewModelBase
    {
        public TemplateFilterViewModel(IUnityContainer container, ALNEVIO.RSProduction.Framework.Infrastructure.Threading.IDispatcherHelper dispatcherHelper, ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context)
        {

            if (this.HasBackend)
            {
                // Only a newly created backend gets the 400 by 400 default size; existing ones
                // keep the size they already have.
                if (BackendInstance.IsNew)
                {
                    Width = 400;
                    Height = 400;
                }
            }

            AvailableTemplates = new ObservableCollection<object>();

            // Sorting goes through dynamic, so an item without a Name member fails at run time
            // rather than at compile time.
            model.GetItems(RSEntityTypes.RSGraphContent, true).OrderBy(x => ((dynamic)x).Name).ToList().ForEach(x =>
            {
                AvailableTemplates.Add(x);
            });

            // ApplyFilter calls this builder once for each source item, so replacing it changes
            // how items become GraphItems.
            this.GraphItemBuilder = new OEEPerProducingUnitGraph();
        }

        private ObservableCollection<object> _availableTemplates = new ObservableCollection<object>();

        public ObservableCollection<object> AvailableTemplates
        {
            get { return _availableTemplates; }
            set { _availableTemplates = value; }
        }

        private IEnumerable<ALNEVIO.RSProduction.Framework.Data.Model.ReportDataItem> _filteredSource;

        [Browsable(false)]
        public bool FilteredSourceExists
        {
            get
            {
                return _filteredSource != null;
            }
        }

        /// <summary>
        /// Until a value is assigned, this falls back to base Source; FilteredSourceExists reports
        /// whether an assigned value is in use.
        /// </summary>
        public override IEnumerable<ALNEVIO.RSProduction.Framework.Data.Model.ReportDataItem> FilteredSource
        {
            get
            {
                if (_filteredSource == null)
                    return base.Source;

                return _filteredSource;

            }
            set
            {
                _filteredSource = value;
            }
        }

        public IGraphItemBuilder GraphItemBuilder
        {
            get;
            set;
        }

        private List<GraphItem> _graphItems;


        [Browsable(false)]
        public List<GraphItem> GraphItems
        {
            get { return _graphItems; }
            set { _graphItems = value; }
        }

        public override string Name
        {
            get { return "XAML Template"; }
        }

        /// <summary>
        /// Held as dynamic so TemplateView can read XAMLSource.Value without a cast; a value
        /// lacking that member fails only when TemplateView is read.
        /// </summary>
        private dynamic _selectedTemplate;

        [FilterSetting]
        [System.ComponentModel.Category("Visuals")]
        public object SelectedTemplate
        {
            get
            {
                return _selectedTemplate;
            }
            set
            {
                _selectedTemplate = value;

                NotifyPropertyChangedGUI(() => SelectedTemplate);

                // Raising TemplateView as well makes bound views ask for the control again, so
                // they pick up the new template.
                NotifyPropertyChangedGUI(() => TemplateView);
            }
        }
        [Browsable(false)]
        public object TemplateView
        {
            get
            {
                // The cache is keyed on XAML text, not on the template object, so two templates
                // with identical XAMLSource text share one parsed control.
                if (_selectedTemplate != null && _resolvedUserControl != null && _resolvedUserControlXAML == _selectedTemplate.XAMLSource.Value
                    && ((this.Source != null && this.Source.Count() > 0) || this.DisableIfSourceIsNull == false))
                {
                    return _resolvedUserControl;
                }
                else
                {
                    if (_selectedTemplate != null
                        && ((this.Source != null && this.Source.Count() > 0) || this.DisableIfSourceIsNull == false))
                    {
                        _resolvedUserControl = (UserControl)XamlService.CreateUserControl(_selectedTemplate.XAMLSource.Value);
                        _resolvedUserControlXAML = _selectedTemplate.XAMLSource.Value;
                        return _resolvedUserControl;
                    }
                }

                // This placeholder is parsed anew on every read and is never cached.
                return XamlService.CreateUserControl("<UserControl xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Border BorderThickness=\"0\" Background=\"Transparent\"><Grid></Grid></Border></UserControl>", true, "");
            }
        }

        private UserControl _resolvedUserControl;
        private bool _disableIfSourceIsNull;

        private String _resolvedUserControlXAML = "";

        [FilterSetting]
        [System.ComponentModel.Category("Visuals")]
        public bool DisableIfSourceIsNull
        {
            get
            {
                return _disableIfSourceIsNull;
            }

            set
            {
                _disableIfSourceIsNull = value;
            }
        }

        protected override void ApplyFilter()
        {

            // Both the list rebuild and the notifications run inside this call, so views are
            // notified only after GraphItems is complete.
            this.dispatcherHelper.Invoke(() =>
            {
                if (this.Source != null)
                {

                    // A new list replaces the old one, so earlier references keep their contents;
                    // when Source is null, GraphItems stays as it was.
                    this.GraphItems = new List<GraphItem>();

                    foreach (var item in this.Source)
                    {

                        var graph = this.GraphItemBuilder.Build(item);

                        // Items for which the builder returns null are skipped, so GraphItems can
                        // be shorter than Source.
                        if (graph != null)
                            this.GraphItems.Add(graph);
                    }

                    NotifyPropertyChangedGUI(() => GraphItems);

                    NotifyPropertyChangedGUI(() => TemplateView);

                }
            });
        }
    }
}
