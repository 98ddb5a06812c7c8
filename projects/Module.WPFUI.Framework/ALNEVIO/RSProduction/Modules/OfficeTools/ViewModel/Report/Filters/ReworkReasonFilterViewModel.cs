/*
 * Holds the state of a report filter that narrows results by rework reason and by station. The
 * constructor sets a default size for a new backend, creates the apply and clear commands, and
 * then builds the rework reason tree. Selections are saved as colon-separated ID strings through
 * the FilterSetting properties. While IsLoading is true, the setters of those properties turn the
 * saved strings back into checked tree nodes. Selecting a station or a station group keeps
 * FilteredStations in step with the checked nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using SLPropertyGrid;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
	public partial class ReworkReasonFilterViewModel : FilterViewModelBase
	{
		private int _filterType = 0;

		/// <summary>
		/// The clear command walks this list to uncheck every reason. It is replaced with an empty
		/// list each time the tree is reloaded.
		/// </summary>
		private List<ReworkTree> _allReworkReasons = new List<ReworkTree>();
		private Dictionary<CategoryState, List<ReworkTree>> _categoryIndex = new Dictionary<CategoryState, List<ReworkTree>>();
		private List<ReworkTree> _reworkTree;
		private ObservableCollection<IRSProxyItem> _filteredReworkReasonItems = new ObservableCollection<IRSProxyItem>();
		public bool _filterIsActive;

		/// <summary>
		/// Holds each station ID followed by a colon, for example "a:b:" for two stations.
		/// CheckFilteredStations searches this string for each station's ID.
		/// </summary>
		private string _savedStationFilter = "";
		private ObservableCollection<IRSProxyItem> _filteredStations = new ObservableCollection<IRSProxyItem>();
		private List<SelectableProxyItemTree> _stationList = new List<SelectableProxyItemTree>();

		/// <summary>
		/// Uses the form ":id1:id2", with a leading colon. loadSettings splits it and drops empty
		/// entries, so the leading colon does no harm.
		/// </summary>
		private string _reworkReasonSelections = "";

		private bool _showNiceFilterSummary = true;

		private List<CategoryState> _interruptReasonCategories = new List<CategoryState>();
		private string _filterSummary = "";
		private bool _alignSummaryRight = true;

		private string lastExecutionSettingString = "";
		private string lastStationFilterSetting = "";

		public ReworkReasonFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
		: base(container, dispatcherHelper, item, context, true) {
			// Only a backend that is new gets the default 400 by 40 size, so a size that was
			// already saved is kept.
			if(HasBackend) {
				if(BackendInstance.IsNew) {
					Width = 400;
					Height = 40;
				}
			}

			ApplyReworkFilterChanges = new RelayCommand(() => {
				FilterIsActive = true;
				ExecuteFilter();
			});

			// Parents are updated in a second pass, after every reason has been unchecked. This
			// way no parent is recomputed while some of its children still hold their old state.
			ClearReworkFilter = new RelayCommand(() => {
				foreach(var item2 in _allReworkReasons) {
					item2.SetNoneEscalatingSelectState(false, null, true);
					AddOrRemoveReasonFilter(item2);
				}
				foreach(var item2 in _allReworkReasons) {
					item2.UpdateParents(null);
				}
				FilterIsActive = false;
				ExecuteFilter();
			});
			// The tree is loaded last, after both commands exist. Loading also restores any saved
			// reason selection.
			LoadReworkReasonAndCategories();
		}
		public void CheckFilteredStations() {
			foreach(var statGroup in _stationList) {
				foreach(var stat in statGroup.Children) {
					// A station counts as saved when its ID plus a colon occurs anywhere in the
					// saved string. Each match is checked without escalating and is appended to
					// FilteredStations.
					if(_savedStationFilter.Contains(stat.ProxyItem.ID.ToString() + ":")) {
						stat.SetNonEscalatingSelectState(true, null, false);
						_filteredStations.Add(stat.ProxyItem);
					}
				}
			}
		}//CheckFilteredStations

		public override String Name {
			get {
				return "Rework reason filter";
			}
		}

		[System.ComponentModel.Browsable(false)]
		public int FilterType {
			get {
				return _filterType;
			}
			set {
				if(_filterType != value) {
					_filterType = value;
					NotifyPropertyChangedGUI(() => FilterType);
				}
			}
		}

		public List<ReworkTree> ReworkReasonSchedule {
			get {
				return _reworkTree;
			}
			set {
				_reworkTree = value;
			}
		}

		public ObservableCollection<IRSProxyItem> FilteredReworkReasonItems {
			get {
				return _filteredReworkReasonItems;
			}
			set {
				_filteredReworkReasonItems = new ObservableCollection<IRSProxyItem>();
			}
		}

		[FilterSetting()]
		[System.ComponentModel.Browsable(false)]
		public string SavedStationFilter {
			get {
				// The getter rebuilds the string from the current selection, ordered by caption.
				// Stations captioned "Beta" (ID b) and "Alpha" (ID a) give "a:b:".
				_savedStationFilter = "";
				foreach(IRSProxyItem stat in FilteredStations.OrderBy(x => x.Caption)) {
					_savedStationFilter = _savedStationFilter + stat.ID.ToString() + ":";
				}
				return _savedStationFilter;
			}
			set {
				_savedStationFilter = value;
				// The saved value turns into checked stations only while loading. At any other
				// time it is just stored.
				if(IsLoading) {
					CheckFilteredStations();
				}
			}
		}

		public ObservableCollection<IRSProxyItem> FilteredStations {
			get {
				return _filteredStations;
			}
			set {
				_filteredStations = value;
			}
		}

		public void StationSelected(SelectableProxyItemTree toggledItem) {

			// A station node is synced directly. Any other node is treated as a group and pushes
			// its checked state down to each child station. A group whose Selected is null leaves
			// its children unchanged.
			if(toggledItem.ProxyItem.EntityTypeID == RSEntityTypes.RSStation) {
				AddOrRemoveStationFilter(toggledItem);
			}
			else {
				if(toggledItem.Selected != null) {
					foreach(var station in toggledItem.Children) {
						station.SetNonEscalatingSelectState(toggledItem.Selected.Value, null, true);
						AddOrRemoveStationFilter(station);
					}
				}
			}
			// The notifications are raised through the dispatcher so that bound UI sees the new
			// selection, summary string and executability.
			dispatcherHelper.Invoke(() => {
				NotifyPropertyChanged(() => HasChanges);
				NotifyPropertyChanged(() => SavedStationFilter);
				NotifyPropertyChanged(() => FilteredStations);
				NotifyPropertyChanged(() => CanExecute);
			});
		}

		public void AddOrRemoveStationFilter(SelectableProxyItemTree station) {
			// A null Selected is handled like unchecked, so the station is removed from the
			// filter.
			if(station.Selected != null) {
				if(station.Selected.Value) {
					if(!FilteredStations.Contains(station.ProxyItem)) {
						FilteredStations.Add(station.ProxyItem);
					}
				}
				else {
					if(FilteredStations.Contains(station.ProxyItem)) {
						FilteredStations.Remove(station.ProxyItem);
					}
				}
			}
			else {
				if(FilteredStations.Contains(station.ProxyItem)) {
					FilteredStations.Remove(station.ProxyItem);
				}
			}
		}

		public List<SelectableProxyItemTree> StationList {
			get {
				return _stationList;
			}
			set {
				_stationList = value;
			}
		}

		/// <summary>
		/// The model is queried again on every access, so the list is not cached.
		/// </summary>
		public List<IRSProxyItem> AvailableStations => env.Model.GetItems(RSEntityTypes.RSStation, true).ToList();

		void CalculateReworkReasonSettings() {
			_reworkReasonSelections = "";
			// Prefixes each ID with a colon. Two reasons give ":id1:id2", which is the form that
			// loadSettings reads.
			foreach(IRSProxyItem item in _filteredReworkReasonItems) {
				_reworkReasonSelections = _reworkReasonSelections + ":" + item.ID.ToString();
			}
		}

		[FilterSetting()]
		public String ReworkReasonSelections {
			get {
				return _reworkReasonSelections;
			}
			set {
				_reworkReasonSelections = value;
				// As with the station setting, the stored string turns into checked reasons only
				// while loading.
				if(IsLoading) {
					loadSettings();
				}
			}
		}

		[FilterSetting()]
		public bool FilterIsActive {
			get {
				return _filterIsActive;
			}
			set {
				if(_filterIsActive != value) {
					_filterIsActive = value;
					// The notification is raised only on a real change, and it goes through the
					// dispatcher.
					dispatcherHelper.Invoke(() => {
						NotifyPropertyChangedGUI(() => FilterIsActive);
					});
				}
			}
		}


		void loadSettings() {
			// Nothing is restored while the tree is null or empty. LoadReworkReasonAndCategories
			// calls this again once the tree has been built.
			if(ReworkReasonSchedule != null && ReworkReasonSchedule.Count > 0) {
				foreach(string guidString in _reworkReasonSelections.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries)) {
					Guid test;
					// Entries that are not GUIDs are skipped. A valid GUID is looked up in the
					// descendants of every root, and the first match under each root is checked.
					if(Guid.TryParse(guidString, out test)) {
						foreach(var r in ReworkReasonSchedule) {
							var x = r.AllChildren.FirstOrDefault(l => l.BackendInstance != null && l.BackendInstance.ID == test);
							if(x != null) {
								x.SetNoneEscalatingSelectState(true, null, false);
								AddOrRemoveReasonFilter(x);
							}
						}
					}
				}
				// When the filter is active, the restored string is remembered as the last
				// executed setting.
				if(FilterIsActive) {
					lastExecutionSettingString = _reworkReasonSelections;
				}
			}
		}

		public void LoadReworkReasonAndCategories() {

			FetchAllInterruptCategoriesWithReworkReasons();

			_allReworkReasons = new List<ReworkTree>();
			Dictionary<Guid, ReworkTree> schedules = new Dictionary<Guid, ReworkTree>();
			var rslist = model.GetItems(RSEntityTypes.RSReworkReasonSchedule, true);
			ReworkReasonSchedule = new List<ReworkTree>();
			foreach(dynamic item in rslist) {
				// Schedule IDs already in schedules are skipped, and only root schedules with a
				// rework reason start a branch.
				if(!schedules.ContainsKey(item.ID)) {
					if(HasReworkReason(item)) {
						if(item.ReworkReasonScheduleParent == null) //we only want to start with parents here!
						{
							var level = BuildScheduleBranch(schedules, item);
							ReworkReasonSchedule.Add(level);
						}
					}
				}
			}
			FetchOrphanedReworkReasons();
			// The saved selection is applied to the freshly built tree, after the orphaned reasons
			// have been fetched.
			loadSettings();
		}
	}//class
}//ns
