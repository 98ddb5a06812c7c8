/*
 * Holds the shared state and commands for a dashboard view model whose subclasses provide the menu
 * items and the create action. The constructor binds each command to its handler and subscribes to
 * ViewLoaded. The filter inputs are the search text, the favorites flag and the selected tags. A
 * change to any of them calls UpdateFilteredLinks, so the filtered list is rebuilt whenever one of
 * those inputs changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel
{
    public abstract partial class BaseDashboardViewModel : ViewModelBase
    {
        protected readonly IUnityContainer container;
        protected readonly IEnvironment environment;
        protected readonly IDataModel model;
        public IWindowController windowController;
        private readonly IGuidedTourService guidedTourService;
        private bool filterByFavorites;
        private bool saveVerticalOffset;
        private bool loaded;
        private int scrollBarIndex = 0;

        /// <summary>
        /// The window controller comes from the Unity container rather than from a constructor
        /// parameter, so a registration for IWindowController must exist before this type is built.
        /// </summary>
        public BaseDashboardViewModel(ILocalDataStore localStore, IUnityContainer container, IEnvironment environment, IEventDispatcher eventDispatcher, IDataModel model, IGuidedTourService guidedTourService) : base(container)
        {
            this.container = container;
            this.environment = environment;
            this.model = model;
            windowController = container.Resolve<IWindowController>();
            this.guidedTourService = guidedTourService;
            // The generic commands take their argument from the command parameter the view
            // supplies. For example, EditItemCommand expects a Guid, and FilterTagCommand expects
            // the tag item itself.
            FilterTagCommand = new RelayCommand<IRSProxyItem>(FilterOnTag);
            LastVisitedCommand = new RelayCommand<Guid>(UpdateLastVisited);
            CreateItemCommand = new RelayCommand(CreateNewAction);
            CyclePreviewLinksCommand = new RelayCommand(CycleScrollBarCategory);
            EditItemCommand = new RelayCommand<Guid>(EditItem);
            FavoriteCommand = new RelayCommand<Guid>(FavoriteItem);
            // ViewLoadedDashboard runs on every ViewLoaded event raised after construction.
            ViewLoaded += ViewLoadedDashboard;
        }

        /// <summary>
        /// Each subclass decides what creating an item means, and CreateItemCommand calls that
        /// implementation with no argument.
        /// </summary>
        protected abstract void CreateNewAction();

        public ScrollBarCategory ScrollBarCategory { get; set; }
        public string CreateItemString { get; set; }

        public RelayCommand<IRSProxyItem> FilterTagCommand { get; set; }
        public RelayCommand<Guid> LastVisitedCommand { get; set; }
        public RelayCommand CyclePreviewLinksCommand { get; set; }
        public RelayCommand CreateItemCommand { get; set; }
        public RelayCommand<Guid> EditItemCommand { get; set; }
        public RelayCommand<Guid> FavoriteCommand { get; set; }

        public RangeObservableCollection<DashboardPreviewLink> FilteredMenuItems { get; set; } = new RangeObservableCollection<DashboardPreviewLink>();

        public Dictionary<Guid, IRSProxyItem> AllMenuItems = new Dictionary<Guid, IRSProxyItem>();
        private ObservableCollection<UITag> tags = new ObservableCollection<UITag>();

        public ObservableCollection<UITag> Tags
        {
            get => tags;
            // Notification fires only when the whole collection is replaced. Adding or removing
            // items in place is reported by ObservableCollection itself.
            set
            {
                tags = value;
                NotifyPropertyChanged("Tags");
            }
        }
        public List<IRSProxyItem> SelectedTags { get; set; } = new List<IRSProxyItem>();

        protected abstract List<IRSProxyItem> GetMenuItems();
        public Dictionary<Guid, DashboardPreviewLink> AllPreviewLinks = new Dictionary<Guid, DashboardPreviewLink>();
        /// <summary>
        /// The filter text starts as an empty string rather than null, so filtering code can read
        /// it before the first assignment.
        /// </summary>
        private string filterString = "";
        private ObservableCollection<ScrollBarCategory> ScrollBarCategories { get; set; } = new ObservableCollection<ScrollBarCategory>();

        public string FilterString
        {
            get => filterString;
            // Unlike Tags and SaveVerticalOffset, this setter raises no property-change
            // notification. Instead it refilters on every assignment, even when the value is
            // unchanged.
            set
            {
                filterString = value;
                UpdateFilteredLinks();
            }
        }

        public bool FilterByFavorites
        {
            get => filterByFavorites;
            set
            {
                filterByFavorites = value;
                UpdateFilteredLinks();
            }
        }

        /// <summary>
        /// A tag is toggled in and out of the selection. For example, with SelectedTags empty,
        /// invoking with tag A gives [A], and invoking with A again gives []. The check uses the
        /// item's Equals, so two different instances count as the same tag only if Equals says so.
        /// </summary>
        private void FilterOnTag(IRSProxyItem tag)
        {
            if (SelectedTags.Contains(tag))
            {
                SelectedTags.Remove(tag);
            }
            else
            {
                SelectedTags.Add(tag);
            }

            UpdateFilteredLinks();
        }

        public bool SaveVerticalOffset
        {
            // Raises a notification on every assignment, whether or not the value changed.
            get => saveVerticalOffset; set
            {
                saveVerticalOffset = value;
                NotifyPropertyChanged("SaveVerticalOffset");
            }
        }
    }
}
