/*
 * A view model behind a popup that lets the user pick one or several entities and passes the
 * choice to a callback. One of the three Initialize overloads must run first. Two of them fill
 * AvailableEntityTypes, and choosing a type then loads that type's items into AvailableEntities.
 * The third fills AvailableEntities directly, flags preselected entities and can read a numeric
 * property from each entity for editing. Selection lives in each SelectableEntity's IsSelected
 * flag. SelectionCompleted collects the flagged entities, writes edited values back, invokes the
 * callback and closes the popup.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Command;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.Infrastructure;
    using ALNEVIO.RSProduction.Framework.UI.Model;
    using ALNEVIO.RSProduction.Framework.UI.ViewModel;
    using Microsoft.Practices.Unity;
    using DataRepositoryShared;

    public class InstanceSelectorViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by Initialize. While it is null, SelectionCompleted invokes nothing but still closes
        /// the window.
        /// </summary>
        private System.Action<object> selectionComplete;
        /// <summary>
        /// Caption functions keyed by entity type ID. Each Initialize overload replaces this
        /// dictionary with a non-null one. Before any Initialize call it is null, so
        /// EntityTypeChanged would throw on ContainsKey.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Guid, System.Func<object, string>> captionCalculators;
        private readonly IUnityContainer container;
        private readonly IEnvironment environment;
        private readonly IDataModel model;
        private readonly ILog log;
        /// <summary>
        /// Name of an entity property edited through ConfigureAttributeValue. Only the third
        /// Initialize overload sets it. Null or empty turns off both reading and write-back.
        /// </summary>
        private string configureAttribute = null;

        public InstanceSelectorViewModel(IUnityContainer container, IEnvironment environment, IDataModel model, ILog log)
            : base(container)
        {
            this.container = container;
            this.environment = environment;
            this.model = model;
            this.log = log;

            this.SelectionCompletedCommand = new RelayCommand(this.SelectionCompleted);
            this.ItemSelectedCommand = new RelayCommand(this.ItemSelected);
            this.EntityTypeChangedCommand = new RelayCommand<SelectableEntityType>(this.EntityTypeChanged);
            this.FilterKeyUpCommand = new RelayCommand<KeyEventArgs>(this.FilterKeyUp);
        }

        private string filterText = string.Empty;

        public string FilterText
        {
            get
            {
                return this.filterText;
            }

            set
            {
                this.filterText = value;
                this.NotifyPropertyChanged("FilterText");
            }
        }

        public RelayCommand<KeyEventArgs> FilterKeyUpCommand { get; set; }

        public RelayCommand<SelectableEntityType> EntityTypeChangedCommand { get; set; }

        public RelayCommand SelectionCompletedCommand { get; set; }

        public RelayCommand ItemSelectedCommand { get; set; }

        /// <summary>
        /// In multi-selection the SelectedItem setter does not flag the new item, so flagging it
        /// here makes sure the activated item is in the result.
        /// </summary>
        private void ItemSelected()
        {
            if (this.selectedItem != null)
            {
                this.selectedItem.IsSelected = true;
            }

            this.SelectionCompleted();
        }

        private void FilterKeyUp(KeyEventArgs args)
        {
            // Return accepts the selection. If nothing is flagged, the first filtered entry is
            // flagged first, so Return on a filtered list takes its top match. Escape closes
            // without invoking the callback.
            if (args.Key == Key.Return)
            {
                if (this.AvailableEntities?.Any(x => x.IsSelected == true) != true)
                {
                    // If the filtered list is null or empty, nothing is flagged, and the callback
                    // receives an empty list (multi) or null (single).
                    object firstAvailableEntity = this.FilteredAvailableEntities?.FirstOrDefault();
                    if (firstAvailableEntity != null)
                    {
                        (firstAvailableEntity as SelectableEntity).IsSelected = true;
                    }
                }

                this.SelectionCompleted();
            }
            else if (args.Key == Key.Escape)
            {
                this.PopupService?.CloseWindow();
            }
        }

        private ObservableCollection<object> filteredAvailableEntities;

        public ObservableCollection<object> FilteredAvailableEntities
        {
            get
            {
                return this.filteredAvailableEntities;
            }
            set
            {
                this.filteredAvailableEntities = value;
                this.NotifyPropertyChanged("FilteredAvailableEntities");
            }
        }

        private IEnumerable<SelectableEntity> availableEntities;

        public IEnumerable<SelectableEntity> AvailableEntities
        {
            get
            {
                return this.availableEntities;
            }
            set
            {
                this.availableEntities = value;
                this.NotifyPropertyChanged("AvailableEntities");
            }
        }

        private IEnumerable<SelectableEntityType> availableEntityTypes;

        public IEnumerable<SelectableEntityType> AvailableEntityTypes
        {
            get
            {
                return this.availableEntityTypes;
            }
            set
            {
                this.availableEntityTypes = value;
                this.NotifyPropertyChanged("AvailableEntityTypes");
            }
        }

        public bool MultiSelection { get; set; }

        public bool MultiSelectionConfigureAttribute { get; set; }

        private SelectableEntity selectedItem;

        public SelectableEntity SelectedItem
        {
            get => this.selectedItem;
            // Clears the old item's flag before switching. Only in single-selection mode does the
            // new item get flagged, so the flag follows the highlight. Flags set by preselection
            // on other items are left alone.
            set
            {
                if (this.selectedItem != null)
                {
                    this.selectedItem.IsSelected = false;
                }

                this.selectedItem = value;
                if (this.selectedItem != null && !this.MultiSelection)
                {
                    this.selectedItem.IsSelected = true;
                }

                this.NotifyPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Loads every item of the chosen type through GetItems(id, true) and wraps each with a
        /// caption. The caption comes from the type's calculator if one is registered, otherwise
        /// from the item's Caption. The list is sorted by caption. A null type gives an empty list.
        /// </summary>
        private void EntityTypeChanged(SelectableEntityType entityType)
        {
            if (entityType != null)
            {
                Guid id = entityType.EntityType.ID;

                this.AvailableEntities = this.model.GetItems(id, true)
                    .Select(x => new SelectableEntity { Caption = this.captionCalculators.ContainsKey(id) ? this.captionCalculators[id](x) : x.Caption, Entity = x })
                    .OrderBy(x => x.Caption)
                    .ToList();
            }
            else
                this.AvailableEntities = new List<SelectableEntity>();


        }

        private void SelectionCompleted()
        {
            try
            {
                //set configure attribute on entities prior to invoking callbacks:
                if (!string.IsNullOrEmpty(this.configureAttribute))
                    foreach (var availableEntity in this.AvailableEntities)
                        availableEntity.Entity.GetType().GetProperties().Where(x => x.Name == configureAttribute).FirstOrDefault().SetValue(availableEntity.Entity, availableEntity.ConfigureAttributeValue);

                // Collected after the write-back loop so the callback sees the updated property
                // values. If AvailableEntities is null, this is null, and the callback receives
                // null in both modes.
                var selectedEntities = this.AvailableEntities?.Where(x => x.IsSelected)
                   .Select(x => x.Entity).ToList();

                if (this.MultiSelection) 
                {
                    this.selectionComplete?.Invoke(selectedEntities);
                }
                else 
                {
                    this.selectionComplete?.Invoke(selectedEntities?.FirstOrDefault());
                }

            }
            catch (Exception ex)
            {
                // Failures in the write-back or in the callback are logged rather than rethrown,
                // so the window below still closes.
                this.log.Error("Failed to invoke callback", ex, "InstanceSelector");
            }

            this.PopupService?.CloseWindow();
        }

        public void Initialize(Action<object> selectionComplete, bool translateTypes = true, bool multiSelectionEnabled = false, Dictionary<Guid, Func<object, string>> captionCalculators = null)
        {
            this.selectionComplete = selectionComplete;
            // A missing dictionary is replaced with an empty one, so every type falls back to the
            // item's own Caption.
            this.captionCalculators = captionCalculators ?? new Dictionary<Guid, Func<object, string>>();
            this.MultiSelection = multiSelectionEnabled;

            // Offers every entity definition held by the data model as a selectable type.
            this.AvailableEntityTypes = this.GenerateSelectableEntityTypes(this.model.GetItems(RSEntityTypes.RSEntityDefinition, true), translateTypes);
        }

        public void Initialize(Action<object> selectionComplete, IEnumerable<object> availableEntityTypes, bool translateTypes = true, bool multiSelectionEnabled = false, Dictionary<Guid, Func<object, string>> captionCalculators = null)
        {
            this.selectionComplete = selectionComplete;
            this.captionCalculators = captionCalculators ?? new Dictionary<Guid, Func<object, string>>();
            this.MultiSelection = multiSelectionEnabled;

            // Offers only the given types. Each is expected to be an IRSProxyItem.
            this.AvailableEntityTypes = this.GenerateSelectableEntityTypes(availableEntityTypes, translateTypes);
        }

        private IEnumerable<SelectableEntityType> GenerateSelectableEntityTypes(IEnumerable<object> entityTypes, bool translateTypes)
        {
            // The `as` cast leaves EntityType null for objects that are not IRSProxyItem. Choosing
            // such a type would then fail on EntityType.ID. The list is materialised and sorted by
            // the displayed caption.
            return entityTypes.
                Select(x => new SelectableEntityType
                {
                    Caption = translateTypes ? this.TranslateEntityType(x) : x.ToString(),
                    EntityType = x as IRSProxyItem
                }).
                OrderBy(x => x.Caption).ToList();
        }

        private string TranslateEntityType(dynamic entityType)
        {
            // The key is "ENTITY_" plus the upper-cased name, e.g. a type whose ToString is
            // "Project" looks up "ENTITY_PROJECT". Because entityType is dynamic, the result is
            // dynamic too. It is returned directly when it is a string, otherwise its Value is
            // used.
            var caption = this.environment.GetLanguageStringInstance("ENTITY_" + entityType.ToString().ToUpper());

            if (caption != null)
            {
                if (caption.GetType() == typeof(string))
                    return caption;

                return caption.Value;
            }

            // No language entry exists, so the untranslated name is shown.
            return entityType.ToString();
        }

        public void Initialize(Action<object> selectionComplete, IEnumerable<object> availableEntities, IEnumerable<object> preselectedEntities = null, bool multiSelectionEnabled = false, string filterText = "", Func<object, string> captionCalculator = null, string configureAttribute = null)
        {
            this.configureAttribute = configureAttribute;
            this.selectionComplete = selectionComplete;
            // This overload does not use per-type calculators. The single captionCalculator below
            // sets captions, falling back to ToString.
            this.captionCalculators = new Dictionary<Guid, Func<object, string>>();
            this.MultiSelection = multiSelectionEnabled;

            // Materialised with ToList so the flags set below stay on the same instances that
            // SelectionCompleted later reads.
            this.AvailableEntities = availableEntities.Select(x => new SelectableEntity { Caption = captionCalculator != null ? captionCalculator(x) : x.ToString(), Entity = x }).ToList();
            if (preselectedEntities != null)
            {
                //assume multiselection if there are >1 preselections:
                if (preselectedEntities.Count() > 1) 
                {
                    this.MultiSelection = true;
                }

                //preselect entities.
                foreach (var preselected in preselectedEntities)
                {
                    // == on object compares references here, so a preselection must be the same
                    // instance as an available entity. An equal copy is silently skipped.
                    SelectableEntity preSelectedItem = this.AvailableEntities.FirstOrDefault(x => x.Entity == preselected);

                    if (preSelectedItem != null)
                    {
                        preSelectedItem.IsSelected = true;
                    }
                }
            }

            // Raises a change notification so the view can apply the initial filter.
            this.FilterText = filterText;

            if (!string.IsNullOrEmpty(this.configureAttribute)) {
                // Tells the view to show an editable value per entity.
                this.MultiSelectionConfigureAttribute = true;
                // Reads the named property from each entity and converts it with Convert.ToInt64,
                // e.g. an int value 5 becomes 5. If the property is missing, or its value is null,
                // FirstOrDefault yields null and Convert.ToInt64 turns that into 0.
                foreach (var selectableEntity in this.AvailableEntities)
                    selectableEntity.ConfigureAttributeValue = Convert.ToInt64(selectableEntity.Entity.GetType().GetProperties().Where(x => x.Name == configureAttribute).Select(x => x.GetValue(selectableEntity.Entity)).FirstOrDefault());
            }
        }

    }
}
