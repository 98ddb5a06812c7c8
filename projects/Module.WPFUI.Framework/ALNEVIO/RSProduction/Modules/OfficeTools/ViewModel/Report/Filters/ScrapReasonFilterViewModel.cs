/*
 * Backs a report filter that lets the user pick scrap reasons and stations, and stores those picks
 * as colon-separated ID strings. On construction it builds the scrap reason tree from the model's
 * scrap reason schedules and then applies the current reason selection string to it. The
 * properties marked as filter settings are assigned while settings load, and while IsLoading is
 * true their setters re-select the matching tree items. Station picks go through StationSelected
 * into FilteredStations, and SavedStationFilter is rebuilt from that list on every read. The two
 * commands set or clear FilterIsActive and then run the filter again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using DataRepositoryShared;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
	public partial class ScrapReasonFilterViewModel : FilterViewModelBase
	{
		private int _filterType;

		private List<ScrapTree> _scrapTree;

		public bool _filterIsActive;

		private List<ScrapTree> _allScrapReasons = new List<ScrapTree>();

		private Dictionary<CategoryState, List<ScrapTree>> _categoryIndex = new Dictionary<CategoryState, List<ScrapTree>>();

		public ScrapReasonFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context, true)
		{
			// The default size is applied only when the backend item is new.
			if (HasBackend && BackendInstance.IsNew)
			{
				Width = 400;
				Height = 40;
			}

			ApplyScrapFilterChanges = new RelayCommand(() =>
			{
				// The filter is marked active before ExecuteFilter runs, so the run sees the
				// active state.
				FilterIsActive = true;
				ExecuteFilter();
			});

			ClearScrapFilter = new RelayCommand(() =>
			{
				// Every known reason is deselected and synced with the reason filter list first;
				// parents are refreshed in a second pass, after all children are cleared.
				foreach (var scrapReason in _allScrapReasons)
				{
					scrapReason.SetNoneEscalatingSelectState(false, null, true);
					this.AddOrRemoveReasonFilter(scrapReason);
				}

				foreach (var topItem in _allScrapReasons)
					topItem.UpdateParents(null);

				FilterIsActive = false;
				ExecuteFilter();
			});

			// Building the tree here gives ScrapReasonSchedule content before any saved setting
			// arrives through the setters.
			LoadScrapReasonAndCategories();
		}

		private ObservableCollection<IRSProxyItem> _filteredScrapReasonItems = new ObservableCollection<IRSProxyItem>();

		private string _savedStationFilter = "";

		private ObservableCollection<IRSProxyItem> _filteredStations = new ObservableCollection<IRSProxyItem>();

		private List<SelectableProxyItemTree> _stationList = new List<SelectableProxyItemTree>();

		public void CheckFilteredStations()
		{
			// Only children of the entries in _stationList are checked; a match is added to
			// _filteredStations without a duplicate check.
			foreach (var scrapReasonParent in _stationList)
			{
				foreach (var scrapReason in scrapReasonParent.Children)
				{
					// Each ID is matched together with its trailing colon, as in the saved format
					// 'id1:id2:'.
					if (_savedStationFilter.Contains(scrapReason.ProxyItem.ID + ":"))
					{
						scrapReason.SetNonEscalatingSelectState(true, null, false);
						_filteredStations.Add(scrapReason.ProxyItem);
					}
				}
			}
		}

		public override string Name
		{
			get { return "Scrap reason filter"; }
		}

		[Browsable(false)]
		public int FilterType
		{
			get { return _filterType; }

			set
			{
				if (_filterType != value)
				{
					_filterType = value;
					NotifyPropertyChangedGUI(() => FilterType);
				}
			}
		}

		public List<ScrapTree> ScrapReasonSchedule
		{
			get { return _scrapTree; }
			set
			{
				_scrapTree = value;

			}
		}



		public ObservableCollection<IRSProxyItem> FilteredScrapReasonItems
		{
			get { return _filteredScrapReasonItems; }
			set { _filteredScrapReasonItems = new ObservableCollection<IRSProxyItem>(); }
		}


		[FilterSetting]
		[Browsable(false)]
		public string SavedStationFilter
		{
			get
			{
				// Rebuilt from FilteredStations on every read and ordered by caption, so the same
				// set of stations always yields the same string, e.g. two stations give
				// 'id1:id2:'.
				_savedStationFilter = "";
				foreach (IRSProxyItem item in FilteredStations.OrderBy(x=>x.Caption))
				{
					_savedStationFilter += item.ID.ToString() + ":";
				}
				return _savedStationFilter;

			}
			set
			{
				_savedStationFilter = value;

				// Outside loading, assigning the string only stores it and selects nothing.
				if (IsLoading)
					CheckFilteredStations();
			}
		}



		public ObservableCollection<IRSProxyItem> FilteredStations
		{
			get { return _filteredStations; }
			set { _filteredStations = value; }
		}



		/// <summary>
		/// The ProxyItem selected (this is either a station category(parent) or one or more stations(childre))
		/// </summary>
		public void StationSelected(SelectableProxyItemTree toggledItem)
		{
			// A station toggled directly updates only itself; any other item is treated as a
			// category whose children follow its state.
			if (toggledItem.ProxyItem.EntityTypeID == RSEntityTypes.RSStation)
			{
				this.AddOrRemoveStationFilter(toggledItem);
			}
			else
			{
				// A category whose Selected is null leaves its children unchanged.
				if (toggledItem.Selected != null)
				{
					foreach (SelectableProxyItemTree child in toggledItem.Children)
					{
						child.SetNonEscalatingSelectState((bool)toggledItem.Selected, null, true);
						this.AddOrRemoveStationFilter(child);
					}
				}
			}

			// The notifications are raised on the dispatcher, so bound readers fetch a
			// SavedStationFilter rebuilt from the updated list.
			dispatcherHelper.Invoke(() =>
			{
				NotifyPropertyChanged(() => HasChanges);
				NotifyPropertyChanged(() => SavedStationFilter);
				NotifyPropertyChanged(() => FilteredStations);
				NotifyPropertyChanged(() => CanExecute);

			});

		}
		public void AddOrRemoveStationFilter(SelectableProxyItemTree station)
		{
			// A null Selected counts as not selected and removes the station.
			if (station.Selected != null && (bool)station.Selected)
			{
				if (!FilteredStations.Contains(station.ProxyItem))
					FilteredStations.Add(station.ProxyItem);
			}
			else
			{
				if (FilteredStations.Contains(station.ProxyItem))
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
			get
			{
				// Queried from the model on each access, giving a new list every time.
				return env.Model.GetItems(RSEntityTypes.RSStation, true).ToList();
			}
		}


		private void CalculateScrapReasonSettings()
		{
			_scrapReasonSelections = "";
			foreach (IRSProxyItem reason in _filteredScrapReasonItems)
			{
				// Each ID is preceded by a colon, e.g. ':id1:id2'; loadSettings drops the
				// resulting empty first entry when it splits.
				_scrapReasonSelections += ":" + reason.ID.ToString();
			}
		}

		private string _scrapReasonSelections = "";

		/// <summary>
		/// Loads the ScrapReasonSelections
		/// </summary>
		[FilterSetting]
		public string ScrapReasonSelections
		{
			get { return _scrapReasonSelections; }
			set
			{
				_scrapReasonSelections = value;

				if (IsLoading)
				{
					// Outside loading, the value is only stored.
					loadSettings();
				}
			}
		}

		private bool _showNiceFilterSummary = true;


		private List<CategoryState> _interruptReasonCategories = new List<CategoryState>();


		private string _filterSummary = "";

		private bool _alignSummaryRight = true;

		[FilterSetting]
		public bool FilterIsActive
		{
			get { return _filterIsActive; }
			set
			{
				if (_filterIsActive != value)
				{
					// Change notification is sent through the dispatcher and only when the value
					// really changes.
					_filterIsActive = value;

					dispatcherHelper.Invoke(() =>
					{
						NotifyPropertyChangedGUI(() => FilterIsActive);
					});
				}
			}
		}



		string lastExecutionSettingString = "";
		string lastStationFilterSetting = "";

		private void loadSettings()
		{
			//Load ScrapReasonInfo
			if (ScrapReasonSchedule != null && ScrapReasonSchedule.Count > 0)
			{
				foreach (string curSelection in _scrapReasonSelections.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries))
				{
					Guid id;

					// Entries that do not parse as a Guid are skipped; a parsed ID is looked up in
					// every root's AllChildren, so a reason found under several roots is selected
					// in each.
					if (Guid.TryParse(curSelection, out id))
					{
						foreach (var group in ScrapReasonSchedule)
						{
							var scrapReason = group.AllChildren.FirstOrDefault(x => x.BackendInstance != null && x.BackendInstance.ID == id);

							if (scrapReason != null)
							{
								scrapReason.SetNoneEscalatingSelectState(true, null, false);
								this.AddOrRemoveReasonFilter(scrapReason);
							}
						}
					}
				}

				// The string is recorded as the last executed setting only while the filter is
				// active.
				if (this.FilterIsActive)
					lastExecutionSettingString = _scrapReasonSelections;

			}
		}

		public void LoadScrapReasonAndCategories()
		{
			// Categories are fetched before the schedules are walked.
			FetchAllInterruptCategoriesWithScrapReasons();

			//These are all the reason/categories arranged nicely

			_allScrapReasons = new List<ScrapTree>();

			//Reasons indexed by id
			Dictionary<Guid, ScrapTree> scrapReasonIndex = new Dictionary<Guid, ScrapTree>();

			//Create reason and category objects for filter editing
			var reasonSchedules = model.GetItems(RSEntityTypes.RSScrapReasonSchedule, true);

			ScrapReasonSchedule = new List<ScrapTree>();

			foreach (dynamic scrapReason in reasonSchedules)
			{
				// The index is handed to BuildScheduleBranch, and this check skips schedules
				// already in it.
				if (!scrapReasonIndex.ContainsKey(scrapReason.ID))
				{
					if (!this.HasScrapReason(scrapReason))
						continue;

					// Only schedules without a parent become top-level trees.
					if (scrapReason.ScrapReasonScheduleParent == null)
					{
						var tree = BuildScheduleBranch(scrapReasonIndex, scrapReason);

						ScrapReasonSchedule.Add(tree);
					}
				}
			}

			// Saved selections are matched last, after orphaned reasons are fetched.
			FetchOrphanedScrapReasons();

			loadSettings();

		}
	}
}
