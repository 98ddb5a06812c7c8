/*
 * Backs a report filter where the user picks andon reasons from a tree of schedules and
 * categories, and stations from a station tree. Selections are held as proxy items in observable
 * collections and saved as colon-separated ID strings through the FilterSetting properties. When
 * those strings are set during loading, the matching tree nodes are selected again. The
 * constructor sets up the apply and clear commands, builds the reason trees, and then reapplies
 * any saved reason selection. Station toggles update the station collection and raise change
 * notifications through the dispatcher helper so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Unity;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class AndonReasonFilterViewModel : FilterViewModelBase
    {
        private int _filterType = 0;

        #region PROPERTIES

        private List<AndonTree> _allAndonReasons = new List<AndonTree>();
        private Dictionary<CategoryState, List<AndonTree>> _categoryIndex = new Dictionary<CategoryState, List<AndonTree>>();

        private ObservableCollection<IRSProxyItem> _filteredAndonReasonItems = new ObservableCollection<IRSProxyItem>();
        private string _savedStationFilter = "";
        private ObservableCollection<IRSProxyItem> _filteredStations = new ObservableCollection<IRSProxyItem>();
        private List<SelectableProxyItemTree> _stationList = new List<SelectableProxyItemTree>();
        private string _AndonReasonSelections = "";
        private bool _showNiceFilterSummary = true;
        private List<CategoryState> _interruptReasonCategories = new List<CategoryState>();
        private String _filterSummary = "";
        private Boolean _alignSummaryRight = true;




        #endregion



        /// <summary>
        /// Only a new backend instance gets the default size of 400 by 40. The reason trees are
        /// built last, after both commands exist.
        /// </summary>
        public AndonReasonFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            :
             base(container, dispatcherHelper, item, context, true)
        {
            if (this.HasBackend)
            {
                if (this.BackendInstance.IsNew)
                {
                    this.Width = 400;
                    this.Height = 40;
                }
            }
            // Applying marks the filter active before running it, so the flag is already set when
            // ExecuteFilter runs.
            ApplyAndonFilterChanges = new RelayCommand(() =>
            {
                FilterIsActive = true;
                ExecuteFilter();
            });

            // Clearing deselects every reason node without escalating to its parents and updates
            // the reason filter for each node. A second pass then refreshes each node's parents,
            // so parent state is recomputed only after all nodes are cleared.
            ClearAndonFilter = new RelayCommand(() =>
            {
                foreach (AndonTree tree in _allAndonReasons)
                {
                    tree.SetNoneEscalatingSelectState(false, null, true);
                    AddOrRemoveReasonFilter(tree);
                }

                foreach (AndonTree tree in _allAndonReasons)
                {
                    tree.UpdateParents(null);
                }

                FilterIsActive = false;
                ExecuteFilter();
            });

            this.LoadAndonReasonAndCategories();
        }



        /// <summary>
        /// Restores station selection from _savedStationFilter by looking only at the children of
        /// each root. A child matches when the saved string contains its ID followed by a colon.
        /// For example, saved "X:Y:" selects the child with ID Y. Matches are added straight to
        /// _filteredStations.
        /// </summary>
        public void CheckFilteredStations()
        {
            foreach (var root in _stationList)
            {
                foreach (var categoryTree in root.Children)
                {
                    if (_savedStationFilter.Contains(categoryTree.ProxyItem.ID.ToString() + ":"))
                    {
                        categoryTree.SetNonEscalatingSelectState(true, null, false);
                        _filteredStations.Add(categoryTree.ProxyItem);
                    }
                }
            }
        }



        #region filter Tree
        private List<AndonTree> _AndonTree;
        public List<AndonTree> AndonReasonSchedule
        {
            get { return _AndonTree; }
            set { _AndonTree = value; }
        }

        public bool _filterIsActive = false;

        #endregion

        public override string Name
        {
            get { return "Andon reason filter"; }
        }

        [Browsable(false)]
        public int FilterType
        {
            get { return _filterType; }
            set
            {
                // A notification is raised only when the value actually changes.
                if (_filterType != value)
                {
                    _filterType = value;
                    this.NotifyPropertyChangedGUI(() => FilterType);
                }
            }
        }
        
        public ObservableCollection<IRSProxyItem> FilteredAndonReasonItems
        {
            get { return _filteredAndonReasonItems; }
            set { _filteredAndonReasonItems = new ObservableCollection<IRSProxyItem>(); }
        }


        #region STATIONS


        /// <summary>
        /// The selected stations in a string with the current backend id´s for the selected stations
        /// </summary>
        [ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.FilterSetting]
        [Browsable(false)]
        public string SavedStationFilter
        {

            // The string is rebuilt from FilteredStations on every read, sorted by caption, with
            // each ID followed by a colon. Two stations X and Y give "X:Y:", and no stations give
            // an empty string.
            get
            {
                _savedStationFilter = "";
                foreach (var item in FilteredStations.OrderBy(x => x.Caption))
                {
                    _savedStationFilter += item.ID.ToString() + ":";
                }
                return _savedStationFilter;
            }
            // The text is turned back into selections only while the filter is loading. Outside
            // loading the setter just stores it, and the next read rebuilds it from
            // FilteredStations.
            set
            {
                _savedStationFilter = value;
                if (this.IsLoading)
                {
                    CheckFilteredStations();
                }
            }
        }

        
        /// <summary>
        /// Collection containing the selected stations
        /// </summary>
        public ObservableCollection<IRSProxyItem> FilteredStations
        {
            get { return _filteredStations; }
            set
            {
                _filteredStations = value;
            }
        }



        /// <summary>
        /// A station node toggles only itself. Any other node pushes its definite state to each
        /// child and updates the collection for each one, while an undetermined (null) state
        /// changes no children. Notifications for the string, collection, HasChanges and CanExecute
        /// go through the dispatcher helper.
        /// </summary>
        public void StationSelected(SelectableProxyItemTree toggledItem)
        {
            if (toggledItem.ProxyItem.EntityTypeID == RSEntityTypes.RSStation)
            {
                AddOrRemoveStationFilter(toggledItem);
            }
            else if (toggledItem.Selected != null)
            {
                foreach (var item in toggledItem.Children)
                {
                    item.SetNonEscalatingSelectState((bool)toggledItem.Selected, null, true);
                    AddOrRemoveStationFilter(item);
                }
            }

            dispatcherHelper.Invoke(() =>
            {
    

                NotifyPropertyChanged(() => this.HasChanges);
                this.NotifyPropertyChanged(() => this.SavedStationFilter);
                this.NotifyPropertyChanged(() => this.FilteredStations);
                this.NotifyPropertyChanged(() => this.CanExecute);
            });
        }



        /// <summary>
        /// Adds an item to the filterlist that the filter uses
        /// </summary>
        public void AddOrRemoveStationFilter(SelectableProxyItemTree station)
        {
            // Only a definite true adds the item, and only if it is not already there. False and
            // null both fall through to removal.
            if (station.Selected.HasValue)
            {
                if (station.Selected.Value)
                {
                    if (!FilteredStations.Contains(station.ProxyItem))
                    {
                        FilteredStations.Add(station.ProxyItem);
                    }
                    return;
                }
            }

            if (FilteredStations.Contains(station.ProxyItem))
            {
                FilteredStations.Remove(station.ProxyItem);
            }
        }



        public List<SelectableProxyItemTree> StationList
        {
            get { return _stationList; }
            set { _stationList = value; }
        }

     
        public List<IRSProxyItem> AvailableStations
        {
            // The list is queried from the model on each read, not cached.
            get { return env.Model.GetItems(RSEntityTypes.RSStation, true).ToList(); }
        }


        #endregion STATIONS


        #region ANDON_REASON_SETTING

        /// <summary>
        /// Method to encode this settings for ANDON reasons into a string 
        /// </summary>
        private void CalculateAndonReasonSettings()
        {
            // Puts a colon before each ID, for example ":X:Y", which differs from the station
            // string's trailing colons. loadSettings splits with empty entries removed, so the
            // leading colon produces no empty token.
            _AndonReasonSelections = "";
            foreach (IRSProxyItem item in _filteredAndonReasonItems)
            {
                _AndonReasonSelections += ":" + item.ID.ToString();
            }
        }


        

        /// <summary>
        /// A string containing the Ids of the currently selected Andon reasons
        /// </summary>
        [ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.FilterSetting]
        public string AndonReasonSelections
        {
            get
            {
                return _AndonReasonSelections;
            }
            set
            {
                // During loading the stored string is applied to the reason trees right away
                // through loadSettings.
                _AndonReasonSelections = value;
                if (this.IsLoading)
                {
                    loadSettings();
                }
            }
        }

       
       

        /// <summary>
        /// Is true when filter is applied
        /// </summary>
        [ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.FilterSetting]
        public bool FilterIsActive
        {
            get { return _filterIsActive; }
            set
            {
                if (_filterIsActive != value)
                {
                    _filterIsActive = value;
                    // The change notification is raised through the dispatcher helper.
                    dispatcherHelper.Invoke(() =>
                    {
                        this.NotifyPropertyChangedGUI(() => this.FilterIsActive);
                        

                    });
                    
                }
            }
        }

        #endregion

        #region settingsStrings

        private string lastExecutionSettingString = "";
        private string lastStationFilterSetting = "";

        #endregion 

        #region methodstofindandonreasons

        private void loadSettings()
        {
            // Nothing happens until the reason trees exist. It is called both from the
            // AndonReasonSelections setter during loading and at the end of
            // LoadAndonReasonAndCategories, so the selection is applied by whichever call runs
            // once both the string and the trees are present.
            if (AndonReasonSchedule != null && AndonReasonSchedule.Count > 0)
            {
                foreach (string idString in _AndonReasonSelections.Split(new string[] { ":" }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    System.Guid targetId;
                    // Tokens that do not parse as GUIDs are skipped.
                    if (System.Guid.TryParse(idString, out targetId))
                    {
                        foreach (var rootTree in AndonReasonSchedule)
                        {
                            // Each root is searched through AllChildren for the first node whose
                            // backend instance has this ID. In every root that has a match, that
                            // node is selected without escalation and added to the reason filter.
                            var category = rootTree.AllChildren.FirstOrDefault(x => x.BackendInstance != null && x.BackendInstance.ID == targetId);
                            if (category != null)
                            {
                                category.SetNoneEscalatingSelectState(true, null, false);
                                AddOrRemoveReasonFilter(category);
                            }
                        }
                    }
                }

                // When the filter is active, the restored string is recorded as the last executed
                // setting.
                if (FilterIsActive)
                {
                    lastExecutionSettingString = _AndonReasonSelections;
                }
            }
        }


        /// <summary>
        /// Fetches the interrupt categories first and rebuilds the schedule roots from all
        /// RSAndonReasonSchedule items. It then adds orphaned reasons and finally reapplies the
        /// saved reason selection.
        /// </summary>
        public void LoadAndonReasonAndCategories()
        {
            FetchAllInterruptCategoriesWithAndonReasons();
            _allAndonReasons = new List<AndonTree>();
            // Keyed by item ID and passed to BuildScheduleBranch. Items whose ID is already in it
            // are skipped.
            Dictionary<Guid, AndonTree> dictionary = new Dictionary<Guid, AndonTree>();
            IList<IRSProxyItem> allAndonReasons = model.GetItems(RSEntityTypes.RSAndonReasonSchedule, true);
            AndonReasonSchedule = new List<AndonTree>();
            // The items are dynamic, so ID, ParentFolders and the method overloads called with
            // them are bound at run time.
            foreach (dynamic reasonItem in allAndonReasons)
            {
                if (dictionary.ContainsKey(reasonItem.ID))
                {
                    continue;
                }
                if (!HasAndonReason(reasonItem))
                {
                    continue;
                }
                // Only items with no parent folders start a branch at root level.
                if (reasonItem.ParentFolders.Count == 0)
                {
                    AndonReasonSchedule.Add(BuildScheduleBranch(dictionary, reasonItem));
                }
            }
            FetchOrphanedAndonReasons();
            loadSettings();
        }
        #endregion
    }
}
