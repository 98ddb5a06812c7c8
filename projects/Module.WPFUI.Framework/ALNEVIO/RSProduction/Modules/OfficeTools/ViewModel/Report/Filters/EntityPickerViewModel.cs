/*
 * Lets a report filter pick one entity. The user chooses an entity type from all entity
 * definitions, which fills the list of entities of that type, and the chosen entity becomes the
 * Payload of the items in FilteredSource. The type and entity are kept both as objects and as Guid
 * filter settings, and the constructor and the SelectedEntityGuid setter look the objects up from
 * those Guids. Changing SelectedEntity updates FilteredSource and calls ExecuteFilter, which leads
 * to ApplyFilter. ApplyFilter either copies each upstream Source item with the entity as payload,
 * or keeps exactly one item when there are no upstream items.
 */
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class EntityPickerViewModel : FilterViewModelBase
    {
        private object _selectedTemplate = null;
        private List<GraphItem> _graphItems;

        [SLPropertyGrid.Browsable(false)]
        private IRSProxyItem _selectedEntityType = null;

        private Guid _selectedEntityGuid;
        private Guid _selectedEntityTypeGuid = Guid.Empty;

        private IRSProxyItem _selectedEntity;

        public EntityPickerViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context, true)
        {
            // Only a newly created backend gets the default 400 by 400 size, so an existing one
            // keeps its current size.
            if(HasBackend)
                if (BackendInstance.IsNew)
                {
                    this.Width = 400;
                    this.Height = 400;
                }

            AvailableTypes = model.GetItems(RSEntityTypes.RSEntityDefinition, true).OrderBy(x => x.Caption).ToList();

            // Assigning SelectedEntityType also fills AvailableEntities, so the lookup below never
            // runs on a null list. When no type matches, that list is empty and
            // SelectedEntityTypeGuid is reset to empty.
            SelectedEntityType = AvailableTypes.Where(x => x.ID == SelectedEntityTypeGuid).FirstOrDefault();

            // The field is read here rather than the property, because the SelectedEntity getter
            // would pick the first entity and call ExecuteFilter. A Guid matching none of the
            // entities leaves the field null.
            if (_selectedEntity == null)
            {
                _selectedEntity = AvailableEntities.Where(x => x.ID == SelectedEntityGuid).FirstOrDefault();
            }

            AvailableTemplates = new ObservableCollection<object>();

            // Graph contents are sorted by a Name member read dynamically, since the items are
            // only typed as IRSProxyItem.
            model.GetItems(RSEntityTypes.RSGraphContent, true).OrderBy(x => ((dynamic)x).Name).ToList().ForEach(x => AvailableTemplates.Add(x)); 
            
            GraphItemBuilder = new OEEPerProducingUnitGraph();

            NotifyPropertyChangedGUI(() => AvailableTypes);
        }


        /// <summary>
        /// The base handling runs first, then the filter runs once, only when the base class's
        /// _executeOnReportLoaded flag is set.
        /// </summary>
        internal override void OnReportLoaded()
        {
            base.OnReportLoaded();

            if (_executeOnReportLoaded)
                ExecuteFilter();
        }

        #region Properties

        public ObservableCollection<object> AvailableTemplates
        {
            get { return _availableTemplates; }
            set { _availableTemplates = value; }
        }

        [SLPropertyGrid.Browsable(false)]
        public IGraphItemBuilder GraphItemBuilder { 
            get; set; 
        }

        public List<GraphItem> GraphItems
        {
            get
            {
                return _graphItems;
            }
            set
            {
                _graphItems = value;
            }
        }


        public override string Name
        {
            get { return "Entity picker"; }
        }

        [SLPropertyGrid.Browsable(false)]
        [FilterSetting]
        public Guid SelectedEntityTypeGuid
        {
            get
            {
                return _selectedEntityTypeGuid;
            }
            set
            {
                // Notifies only on a real change, so assigning the same Guid again raises nothing.
                if (_selectedEntityTypeGuid != value)
                {
                    _selectedEntityTypeGuid = value;
                    NotifyPropertyChangedGUI(() => SelectedEntityTypeGuid);
                }
            }
        }

        private bool _inheritPayload = true;
        [SLPropertyGrid.Browsable(false)]
        [FilterSetting]
        public bool InheritPayload {
            get {
                return _inheritPayload;
            }
            set {
                if (_inheritPayload != value)
                {
                    _inheritPayload = value;
                    NotifyPropertyChangedGUI(() => InheritPayload);
                }
            }
        }

        [SLPropertyGrid.Browsable(false)]
        public IRSProxyItem SelectedEntityType
        {
            get
            {
                return _selectedEntityType;
            }
            // There is no equality check: every assignment, even of the same type, reloads
            // AvailableEntities sorted by ToString and notifies. SelectedEntity is not cleared, so
            // an entity of the previous type stays selected until something replaces it.
            set
            {
                _selectedEntityType = value;

                if (value != null)
                {
                    SelectedEntityTypeGuid = value.ID;
                    
                    AvailableEntities = model.GetItems(value.ID, true).OrderBy(x => x.ToString()).ToList();
                }
                else
                {
                    SelectedEntityTypeGuid = default(Guid);
                    AvailableEntities = new List<IRSProxyItem>();
                }

                NotifyPropertyChangedGUI(() => AvailableEntities);
            }
        }

        [SLPropertyGrid.Browsable(false)]
        [FilterSetting]
        public Guid SelectedEntityGuid
        {
            get
            {
                return _selectedEntityGuid;
            }
            // Loads the entity from env.Model straight into the field, skipping the SelectedEntity
            // setter, so FilteredSource is not touched and the filter does not run. Setting
            // Guid.Empty leaves the current entity in place.
            set
            {
                if (_selectedEntityGuid != value)
                {
                    _selectedEntityGuid = value;
                    if (_selectedEntityGuid != Guid.Empty)
                    {
                        _selectedEntity = env.Model.GetItem(SelectedEntityGuid);
                        NotifyPropertyChangedGUI(() => SelectedEntity);
                    }
                }
            }
        }

        [SLPropertyGrid.Browsable(false)]
        public IRSProxyItem SelectedEntity
        {
            // With nothing selected, a read picks the first available entity through the setter,
            // so a plain read can rewrite FilteredSource and call ExecuteFilter. It stays null
            // only when AvailableEntities is empty.
            get
            {
                if (_selectedEntity == null)
                {
                    var opt = AvailableEntities.FirstOrDefault();
                    if (opt != null)
                        SelectedEntity = opt;
                }
                
                return _selectedEntity;
            }
            set
            {
                if (_selectedEntity != value)
                {
                    _selectedEntity = value;
                    
                    if (_selectedEntity != null)
                    {
                        // Setting the Guid also replaces the field with whatever env.Model.GetItem
                        // returns for that ID. The Guid setter notifies only SelectedEntity, hence
                        // the separate Guid notification.
                        if (SelectedEntityGuid != value.ID)
                        {
                            SelectedEntityGuid = value.ID;
                            NotifyPropertyChangedGUI(() => SelectedEntityGuid);
                        }
                    }
                    else
                    {
                        // With an empty Guid the Guid setter leaves the field alone, so the null
                        // just assigned stays.
                        SelectedEntityGuid = default(Guid);
                    }

                    // FilteredSource is cast to List<ReportDataItem>. With no items, a single one
                    // is created so the entity is still carried as a payload; otherwise each
                    // existing item gets the new payload.
                    if (((List<ReportDataItem>)FilteredSource).Count == 0)
                    {
                        ((List<ReportDataItem>)FilteredSource).Add(new ReportDataItem() { Payload = _selectedEntity });
                    }
                    else
                    { 
                        foreach (var t in FilteredSource)
                            t.Payload = _selectedEntity;
                    }

                    ExecuteFilter();
                } 
            }
        }


        [SLPropertyGrid.Browsable(false)]
        public List<IRSProxyItem> AvailableTypes
        {
            get;
            set;
        }

        [SLPropertyGrid.Browsable(false)]
        public List<IRSProxyItem> AvailableEntities
        {
            get;
            set;
        }

        private ObservableCollection<object> _availableTemplates = new ObservableCollection<object>();
        #endregion

        protected  override void ApplyFilter()
        {
            // Reading SelectedEntity here may itself select the first entity and call
            // ExecuteFilter. On the dispatcher, a change is raised on the entity for the caption
            // of its first column that is neither a reference nor calculated, so bindings to that
            // entity refresh.
            if (SelectedEntity != null)
            {
                dispatcherHelper.Invoke(() =>
                { 
                        var p = SelectedEntity.MetaEntity.Columns.Values.Where(x => !x.IsReference && !x.IsCalculated).FirstOrDefault();

                        if (p != null)
                            SelectedEntity.RaisePropertyChanged(p.Caption);
                       
                });
            }

            if (Source != null && Source.Count() > 0)
            {
                // Only the first upstream item is checked. When its payload is an IRSProxyItem and
                // InheritPayload is on, it replaces the selection through the field, so the setter
                // does not call ExecuteFilter again, but SelectedEntityGuid is left unchanged.
                IRSProxyItem source = Source.First().Payload as IRSProxyItem;
                if (source != null && InheritPayload)
                {
                    _selectedEntity = source;
                    NotifyPropertyChangedGUI(() => SelectedEntity);
                }

                (FilteredSource as List<ReportDataItem>).Clear();

                // Each upstream item is copied, not changed, and every copy gets the same entity.
                // For example, three Source items give three FilteredSource items sharing one
                // payload.
                foreach (var t in Source)
                {
                    var copyt = new ReportDataItem(t);
                    copyt.Payload = SelectedEntity;
                    (FilteredSource as List<ReportDataItem>).Add(copyt);
                }
            }
            else
            {
                if (FilteredSource == null)
                    FilteredSource = new List<ReportDataItem>();

                // Without upstream items the result must hold exactly one item. A count of 0, or
                // of 2 or more, is replaced by a single new item, while a count of 1 is updated in
                // place.
                if (FilteredSource.Count() > 1 || FilteredSource.Count() == 0)
                {
                    (FilteredSource as List<ReportDataItem>).Clear();
                    (FilteredSource as List<ReportDataItem>).Add(new ReportDataItem() { Payload = SelectedEntity });

                }
                else
                    (FilteredSource as List<ReportDataItem>)[0].Payload = SelectedEntity;

            }
        }

    }
}
