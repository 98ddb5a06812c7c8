/*
 * Lets the user pick an entity type, an entity of that type and a XAML graph-content template, and
 * renders that template as a user control for the selected entity. The constructor loads the
 * entity definitions and the templates from model, then restores the selection from
 * SelectedEntityTypeGuid and SelectedEntityGuid. Selecting an entity stores it as the payload of a
 * one-item _filteredSource list and runs the filter. ApplyFilter either refreshes that payload or,
 * when no matching entity is selected, builds GraphItems from Source and takes the first source
 * payload as the entity. TemplateView builds a new control on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.Practices.Unity;
using SLPropertyGrid;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class EntityTemplateFilterViewModel : FilterCommandViewModelBase
    {
        /// <summary>
        /// Held as dynamic so TemplateView can read the template's ID and XAMLSource at runtime
        /// without a static type.
        /// </summary>
        dynamic _selectedTemplate;
        ObservableCollection<object> _availableTemplates = new ObservableCollection<object>();

        public EntityTemplateFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context)
        {
            // Only a new backend instance gets the 400 by 400 size; an existing one keeps its
            // stored size.
            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    this.Width = 400;
                    this.Height = 400;
                }
            }
            AvailableTypes = model.GetItems(DataRepositoryShared.RSEntityTypes.RSEntityDefinition, true).OrderBy(x => x.Caption).ToList();
            // The SelectedEntityType setter fills AvailableEntities, which the next line searches,
            // so these two lines must stay in this order. If no type matches the stored guid, the
            // setter gets null, resets the guid to Guid.Empty and leaves AvailableEntities empty.
            this.SelectedEntityType = AvailableTypes.Where(x => x.ID == SelectedEntityTypeGuid).FirstOrDefault();
            // When no entity matches, null equals the current _selectedEntity, so the setter does
            // nothing and no filter runs here.
            this.SelectedEntity = AvailableEntities.Where(x => x.ID == SelectedEntityGuid).FirstOrDefault();

            AvailableTemplates = new ObservableCollection<object>();
            // Name is read through dynamic dispatch, so each template item must expose Name at
            // runtime.
            model.GetItems(DataRepositoryShared.RSEntityTypes.RSGraphContent, true).OrderBy(x => (((dynamic)x).Name)).ToList().ForEach(x => AvailableTemplates.Add(x));
            // This builder turns each Source item into a GraphItem in ApplyFilter.
            GraphItemBuilder = new OEEPerProducingUnitGraph();
            NotifyPropertyChangedGUI(() => AvailableTypes);
        }

        internal override void OnReportLoaded()
        {
            base.OnReportLoaded();

            // _executeOnReportLoaded comes from the base class; the filter runs on load only when
            // it is set.
            if (_executeOnReportLoaded)
            {
                ExecuteFilter();
            }
        }

        public ObservableCollection<object> AvailableTemplates
        {
            get { return _availableTemplates; }
            set { _availableTemplates = value; }
        }

        [Browsable(false)]
        public bool FilteredSourceExists
        {
            get { return _filteredSource != null; }
        }

        IEnumerable<ReportDataItem> _filteredSource;

        public override IEnumerable<ReportDataItem> FilteredSource
        {
            get
            {
                // Until a list is created, the base Source is returned; FilteredSourceExists
                // reports which case applies.
                if(_filteredSource == null)
                {
                    return base.Source;
                }
                return _filteredSource;
            }
            set { _filteredSource = value;  }
        }
        public IGraphItemBuilder GraphItemBuilder { get; set; }
        List<GraphItem> _graphItems;
        public List<GraphItem> GraphItems
        {
            get { return _graphItems; }
            set {
                _graphItems = value; 
            }
        }

        public override string Name
        {
            get { return "XAML EntityTemplate"; }
        }

        Guid _selectedEntityTypeGuid;
        [Browsable(false)]
        IRSProxyItem _selectedEntityType;

        [FilterSetting]
        public object SelectedTemplate
        {
            get { return _selectedTemplate; }
            set {
                _selectedTemplate = value;
                // TemplateView is raised as well, so a bound view reads the getter again and gets
                // a control for the new template.
                NotifyPropertyChangedGUI(() => SelectedTemplate);
                NotifyPropertyChangedGUI(() => TemplateView);
            }
        }
        bool _disableIfSourceIsNull;
        [Browsable(false)]
        [FilterSetting]
        public Guid SelectedEntityTypeGuid
        {
            get { return _selectedEntityTypeGuid; }
            set {
                if (_selectedEntityTypeGuid != value)
                {
                    _selectedEntityTypeGuid = value;
                    NotifyPropertyChangedGUI(() => SelectedEntityTypeGuid);
                }
            }
        }

        [Browsable(false)]
        public IRSProxyItem SelectedEntityType
        {
            get
            {
                return _selectedEntityType;
            }
            set
            {
                _selectedEntityType = value;
                // The type's ID is passed to model.GetItems to load the entities of that type,
                // sorted by caption.
                if(value != null)
                {
                    SelectedEntityTypeGuid = value.ID;
                    AvailableEntities = model.GetItems(value.ID, true).OrderBy(x => x.Caption).ToList();
                }
                else
                {
                    SelectedEntityTypeGuid = default(Guid);
                    AvailableEntities = new List<IRSProxyItem>();
                }
                NotifyPropertyChangedGUI(() => AvailableEntities);
            }
        }

        Guid _selectedEntityGuid;
        [Browsable(false)]
        [FilterSetting]
        public Guid SelectedEntityGuid
        {
            get { return _selectedEntityGuid; }
            set
            {
                // The guard also ends the loop with SelectedEntity: setting guid G loads the
                // entity, whose setter writes G back, which matches and stops.
                if (_selectedEntityGuid != value)
                {
                    _selectedEntityGuid = value;
                    SelectedEntity = model.GetItem(SelectedEntityGuid);
                    NotifyPropertyChangedGUI(() => SelectedEntityGuid);
                }
            }
        }

        IRSProxyItem _selectedEntity;
        [Browsable(false)]
        public IRSProxyItem SelectedEntity
        {
            get
            {
                return _selectedEntity;
            }
            set
            {
                // This is a reference comparison; together with the guid guard it stops the two
                // setters from calling each other endlessly.
                if(_selectedEntity != value)
                {
                    _selectedEntity = value;

                    if (_selectedEntity != null)
                    {
                        SelectedEntityGuid = value.ID;
                    }
                    else
                    {
                        SelectedEntityGuid = default(Guid);
                    }
                    // The casts below rely on _filteredSource being the List created here.
                    if(_filteredSource == null)
                    {
                        _filteredSource = new List<ReportDataItem>();
                    }
                    // Index 0 is reused, so the list keeps one item whose payload is the current
                    // entity, or null after clearing.
                    if (((List<ReportDataItem>)_filteredSource).Count == 0)
                    {
                        ((List<ReportDataItem>)_filteredSource).Add(new ReportDataItem() { Payload = _selectedEntity });
                    }
                    else
                    {
                        ((List<ReportDataItem>)_filteredSource)[0].Payload = _selectedEntity;
                    }
                    // The filter runs after the payload has been updated, so it sees the new
                    // entity.
                    ExecuteFilter();
                    NotifyPropertyChangedGUI(() => TemplateView);
                }
            }
        }

        [Browsable(false)]
        public List<IRSProxyItem> AvailableTypes { get;set; }
        [Browsable(false)]
        public List<IRSProxyItem> AvailableEntities { get; set; }

        public object TemplateView
        {
            get
            {
                // An empty transparent control, shown when no template applies.
                const string defaultView = "<UserControl xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                   "<Border BorderThickness=\"0\" Background=\"Transparent\"><Grid></Grid></Border></UserControl>";

                // This text goes to CreateUserControl as its third argument, together with the
                // backend ID and, when a template is used, the template ID.
                var result = ("EntityTemplateFilterViewModel belonging to this report: " + BackendInstance.ID.ToString());
                // && binds tighter than ||. A template is shown when one is selected and Source
                // has items or DisableIfSourceIsNull is false. For example, with a template set
                // and an empty Source, it is shown if the flag is false and the default view is
                // shown if the flag is true.
                if (_selectedTemplate != null && (Source != null && Source.Count() > 0 || !DisableIfSourceIsNull))
                {
                    result += "_selectedTemplate " + _selectedTemplate.ID.ToString();
                    var source = _selectedTemplate.XAMLSource.Value;
                    return XamlService.CreateUserControl(source, true, result);
                }
                return XamlService.CreateUserControl(defaultView, true, result);
            }
        }

        [FilterSetting]
        public bool DisableIfSourceIsNull
        {
            get { return _disableIfSourceIsNull; }
            set {
                _disableIfSourceIsNull = value;
            }
        }

        protected override void ApplyFilter()
        {
            // All the work runs inside dispatcherHelper.Invoke, including the property
            // notifications.
            dispatcherHelper.Invoke(() =>
            {
                // This branch applies only when the selection is consistent: a non-empty guid that
                // matches the held entity's ID.
                if (SelectedEntityGuid != Guid.Empty && _selectedEntity != null && SelectedEntityGuid == _selectedEntity.ID)
                {
                    if (FilteredSource == null)
                    {
                        FilteredSource = new List<ReportDataItem>();
                    }
                    if (((List<ReportDataItem>)FilteredSource).Count == 0)
                    {
                        ((List<ReportDataItem>)FilteredSource).Add(new ReportDataItem() { Payload = _selectedEntity });
                    }
                    else
                    {
                        ((List<ReportDataItem>)FilteredSource)[0].Payload = _selectedEntity;
                    }
                    // The change is raised on the first plain column, neither a reference nor
                    // calculated, so that bindings on the entity read it again. It is skipped when
                    // no such column exists.
                    var property = SelectedEntity.MetaEntity.Columns.Values.Where(x => !x.IsReference && !x.IsCalculated).FirstOrDefault();
                    if(property != null)
                    {
                        SelectedEntity.RaisePropertyChanged(property.Caption);
                    }
                }
                else
                {
                    // When there is no matching selection, GraphItems is rebuilt from Source, and
                    // items the builder returns as null are dropped.
                    if (Source != null)
                    {
                        GraphItems = new List<GraphItem>();
                        foreach (var item in Source)
                        {
                            var graphItem = GraphItemBuilder.Build(item);
                            if (graphItem != null)
                            {
                                GraphItems.Add(graphItem);
                            }
                        }
                        NotifyPropertyChangedGUI(() => GraphItems);
                        NotifyPropertyChangedGUI(() => AvailableTypes);
                        if (Source.Count() > 0)
                        {
                            var item = Source.First().Payload as IRSProxyItem;
                            if(item != null)
                            {
                                var wasNull = _selectedEntity == null;
                                // The backing field is written directly to bypass the setter.
                                // SelectedEntityGuid and _filteredSource stay unchanged, and
                                // ExecuteFilter is not called again from inside the filter.
                                _selectedEntity = item;

                                NotifyPropertyChangedGUI(() => SelectedEntity);

                                // TemplateView is raised only when the entity goes from null to
                                // set; replacing one entity with another does not rebuild the view
                                // here.
                                if (wasNull)
                                {
                                    NotifyPropertyChangedGUI(() => TemplateView);
                                }
                            }
                        }
                    }
                }
            });
        }
    }
}
