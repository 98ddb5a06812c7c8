/*
 * Applies a user-chosen stream operation to a report's data items and exposes the result as this
 * filter's output. The operation is either a Python script or a grouping by a dimension item
 * through the report model. ApplyFilter decides whether to run at all, optionally copies its
 * operation from another instance named by InheritFrom, and may move the work onto the GUI thread.
 * ApplyStreamOperation then either hands the whole Source to the script or walks each copied item
 * with the recursive StreamOperation. Results always land in FilteredSource, and GroupSortKey with
 * OrderAscending sets their order at each level.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Utils;
using DataRepositoryShared;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using BrowsableAttribute = SLPropertyGrid.BrowsableAttribute;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters {
	public class StreamOperationsViewModel : FilterCommandViewModelBase {

		/// <summary>
		/// Default template, fetched by a fixed ID from the current environment's model when the
		/// instance is created.
		/// </summary>
		private dynamic _selectedTemplate = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Model.GetItem(new Guid("25d6ce96-445a-4407-8dd9-be2f8ac235d4"));

		private List<IRSProxyItem> _availableTemplates;
		[Browsable(false)]
		public List<IRSProxyItem> AvailableTemplates {
			get {
				// Loaded on first read, sorted by Name and then cached; later model changes are
				// not picked up by this list.
				if (_availableTemplates == null) {
					_availableTemplates = model.GetItems(RSEntityTypes.RSStreamOperationsView).OrderBy(x => ((dynamic)x).Name.ToString()).ToList();
				}
				return _availableTemplates;
			}
		}

		private IRSProxyItem _selectedStreamOperation = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Model.GetItem(new Guid("e8404e03-eaf1-4c56-ac67-5b8c334ea1e2"));

		private List<IRSProxyItem> _allOperations;
		[Browsable(false)]
		public List<IRSProxyItem> AllOperations {
			get {
				if (_allOperations == null) {
					// Root operations (no parents) come first in SortOrder, and child operations
					// are appended after them in their own SortOrder, so the list is not one
					// global ordering.
					_allOperations = model.GetItems(RSEntityTypes.RSStreamOperation).Where(x => ((dynamic)x).Parents.Count == 0).OrderBy(x => ((dynamic)x).SortOrder).ToList();
					_allOperations.AddRange(model.GetItems(RSEntityTypes.RSStreamOperation).Where(x => ((dynamic)x).Parents.Count > 0).OrderBy(x => ((dynamic)x).SortOrder).ToList());
				}

				return _allOperations;
			}
		}

		public IReportModel ReportModel = null;

		private IEnumerable<ReportDataItem> _filteredSource = null;
		[Browsable(false)]
		public bool FilteredSourceExists {
			get {
				// True only once a result has been assigned, because the FilteredSource getter
				// hides the null by falling back to Source.
				return _filteredSource != null;
			}
		}

		public override IEnumerable<ReportDataItem> FilteredSource {
			get {
				if (_filteredSource == null) {
					// Before any result is assigned, the unfiltered input passes through
					// unchanged.
					return Source;
				}
				return _filteredSource;

			}
			set {
				_filteredSource = value;
				// Change notification is raised only in design-time mode; at run time assignments
				// are silent.
				if (Context != null && Context.DesignTimeMode) {
					NotifyPropertyChangedGUI(() => FilteredSource);
				}
			}
		}

		bool _appendGroupByDimension = false;
		[FilterSetting]
		[Browsable(true)]
		public bool AppendGroupByDimension {
			get {
				return _appendGroupByDimension;
			}
			set {
				if (_appendGroupByDimension != value) {
					_appendGroupByDimension = value;
				}
			}
		}


		private List<GraphItem> _graphItems = null;
		[Browsable(false)]
		public List<GraphItem> GraphItems {
			get {
				return _graphItems;
			}
			set {
				_graphItems = value;
			}
		}


		public StreamOperationsViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, IReportModel reportModel, RenderContext context)
			: base(container, dispatcherHelper, item, context) {
			// Only newly created backend items get this default 400 by 80 size, so saved sizes are
			// kept.
			if (HasBackend && BackendInstance.IsNew) {
				Width = 400;
				Height = 80;
			}
			this.ReportModel = reportModel;
		}

		public override string Name {
			get {
				return "Stream Operations";
			}
		}

		[FilterSetting]
		[Category("Visuals")]
		public object SelectedTemplate {
			get {
				return _selectedTemplate;
			}
			set {
				_selectedTemplate = value;
				NotifyPropertyChangedGUI(() => SelectedTemplate);
				// TemplateView is derived from the template, so it must be re-notified too or the
				// view keeps the old control.
				NotifyPropertyChangedGUI(() => TemplateView);
			}
		}

		[Browsable(false)]
		public object TemplateView {
			get {
				if (_selectedTemplate != null) {
					// A new user control is parsed from the template's XAML on every read.
					return XamlService.CreateUserControl(_selectedTemplate.XAMLSource.Value);
				}
				// Fallback when no template is chosen: an empty transparent control, so the view
				// still has content.
				return XamlService.CreateUserControl("<UserControl xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Border BorderThickness=\"0\" Background=\"Transparent\"><Grid></Grid></Border></UserControl>");
			}
		}

		private IRSProxyItem _activeStreamOpCollection = null;
		[FilterSetting(true)]
		public IRSProxyItem ActiveStreamOperationCollection {
			get {
				return _activeStreamOpCollection;
			}
			set {
				// A value that is unchanged or rejected by the product feature check is silently
				// ignored, and the old collection stays active.
				if (_activeStreamOpCollection != value && env.ProductFeatureHandler.IsValid(value)) {
					_activeStreamOpCollection = value;
					NotifyPropertyChangedGUI(() => ActiveStreamOperationCollection);
					// AvailableStreamOperations reads this collection's Children, so it has to be
					// refreshed with it.
					NotifyPropertyChangedGUI(() => AvailableStreamOperations);
				}
			}
		}

		[FilterSetting(false)]
		[Browsable(false)]
		public IRSProxyItem SelectedStreamOperation {
			get {
				return _selectedStreamOperation;
			}
			set {
				if (_selectedStreamOperation != value) {
					_selectedStreamOperation = value;
					NotifyPropertyChangedGUI(() => SelectedStreamOperation);
					// While settings are being loaded the filter is not run, so restoring this
					// value does not trigger a computation.
					if (IsLoading == false) {
						ExecuteFilter();
					}
				}
			}
		}

		[FilterSetting(true)]
		[Category("Dynamic Dimensions")]
		public bool DimensionsOnTop {
			get {
				return _dimensionsOnTop;
			}
			set {
				if (_dimensionsOnTop != value) {
					_dimensionsOnTop = value;
					// Top and bottom are mutually exclusive; turning this on clears the other
					// through its setter, which raises that property's own notification. The
					// recursion stops because the other setter is called with false.
					if (value && _dimensionsOnBottom) {
						DimensionsOnBottom = false;
					}
					NotifyPropertyChangedGUI(() => DimensionsOnTop);
				}
			}
		}


		[FilterSetting(true)]
		[Category("Dynamic Dimensions")]
		public bool DimensionsOnBottom {
			get {
				return _dimensionsOnBottom;
			}
			set {
				if (_dimensionsOnBottom != value) {
					_dimensionsOnBottom = value;
					if (value && _dimensionsOnTop) {
						DimensionsOnTop = false;
					}
					NotifyPropertyChangedGUI(() => DimensionsOnBottom);
				}
			}
		}

		[Browsable(false)]
		private List<Dimension> AvailableDimensions { get; set; }

		private void UpdateAvailableDimensions() {
			if (source != null) {
				List<Guid> total = source.Where(ri => ri.DimensionIntervals != null).SelectMany(ri => ri.DimensionIntervals).SelectMany(p => p.ConnectedDimensions.Keys).Distinct().ToList();
				List<Guid> existingDims = AvailableDimensions.Select(d => d.EntityTypeID).Intersect(total).ToList();
				List<Guid> dimsToRemove = total.Except(existingDims).ToList();
				List<Guid> dimsToAdd = AvailableDimensions.Select(d => d.EntityTypeID).Except(existingDims).ToList();

				AvailableDimensions = new List<Dimension>();

				foreach (Guid id in dimsToAdd) {
					Dimension d = AvailableDimensions.FirstOrDefault(d1 => d1.EntityTypeID == id);
					AvailableDimensions.Remove(d);
				}

				foreach (Guid id in dimsToRemove) {
					IRSProxyItem dim = model.GetItem(Guid.Empty, id);
					Dimension d = new Dimension() { EntityTypeID = dim.ID, Name = env.GetLocalPrefixStringAutoUpperCaseDontAddMissing("ENTITY", dim.Caption) };
					AvailableDimensions.Add(d);
				}
			}
		}

		/// <summary>
		/// Returns how many levels of children lie below the given items. Example: A has child B, B
		/// has child C, C has none; GetDepth([C]) is 0, GetDepth([B]) is 1, GetDepth([A]) is 2. An
		/// empty or null list gives 0.
		/// </summary>
		private int GetDepth(IEnumerable<ReportDataItem> currentLevel)
		{
			int result = 0;
			if (currentLevel != null)
			{
				foreach (ReportDataItem item in currentLevel)
				{
					if (item.ReportDataItems != null && item.ReportDataItems.Count > 0)
					{
						int depth = GetDepth(item.ReportDataItems) + 1;
						if (depth > result)
						{
							result = depth;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Recursive worker. It returns null when the item is left unchanged, a single
		/// ReportDataItem when the item is replaced, or a list of items to put in its place;
		/// callers treat these three cases differently.
		/// </summary>
		private object StreamOperation(ReportDataItem item, int currentDepth, int allowedDepth)
		{
			if (item.IsGrouped)
			{
				object result = null;
				// Grouped node with children: each child is processed one level deeper, and the
				// results are merged in the same way ApplyStreamOperation merges top-level items.
				if (item.ReportDataItems != null && item.ReportDataItems.Count > 0)
				{
					bool anyChanges = false;

					List<ReportDataItem> temp = new List<ReportDataItem>();
					foreach (ReportDataItem child in item.ReportDataItems)
					{
						object itemResult = StreamOperation(child, currentDepth + 1, allowedDepth);
						if (itemResult is List<ReportDataItem>)
						{
							// A list result replaces the child, and an empty list drops it.
							temp.AddRange(((List<ReportDataItem>)itemResult).ToList());
						}
						else if (itemResult is ReportDataItem)
						{
							temp.Add(((ReportDataItem)itemResult));
							anyChanges = true;
						}
						else if (itemResult == null)
						{
							temp.Add(child);
						}
					}

					// Children are re-sorted by GroupSortKey only when some child was replaced by
					// a single item; otherwise the merged order is kept.
					if (anyChanges)
					{
						if (OrderAscending)
						{
							item.ReportDataItems = temp.OrderBy(x => x.GroupSortKey).ToList();
						}
						else
						{
							item.ReportDataItems = temp.OrderByDescending(x => x.GroupSortKey).ToList();
						}
					}
					else
					{
						item.ReportDataItems = temp;
					}

					result = new List<ReportDataItem>();
					(result as List<ReportDataItem>).Add(item);
				}
				else
				{
					// Grouped leaf above the deepest level: it is left alone. Example: with
					// allowedDepth 2, a childless group at depth 1 returns null, while one at
					// depth 2 is processed.
					if (currentDepth < allowedDepth)
					{
						return null;
					}
					// IsGrouped is cleared so the recursive call takes the operation path below,
					// and it is set back afterwards. If that call returns null, this method also
					// returns null.
					item.IsGrouped = false;
					object itemResult = StreamOperation(item, currentDepth+1, allowedDepth);
					if (itemResult is ReportDataItem)
					{
						(itemResult as ReportDataItem).IsGrouped = true;
						result = itemResult;
					}
					else if (itemResult is List<ReportDataItem>)
					{
						item.ReportDataItems = itemResult as List<ReportDataItem>;
						result = new List<ReportDataItem>();
						(result as List<ReportDataItem>).Add(item);
					}
					item.IsGrouped = true;

				}
				return result;
			}

			List<ReportDataItem> listResult = null;

			// Script operations run on the item; any other selected item is treated as a dimension
			// and grouped by its ID through the report model.
			if (SelectedStreamOperation.EntityTypeID == RSEntityTypes.RSStreamOperation)
			{
				if (String.IsNullOrWhiteSpace(((dynamic)_selectedStreamOperation).Script.Value) == false)
				{
					try
					{
						// The script receives the item and this view model and may return a list,
						// a single item or anything else; anything else falls through as null, so
						// the item is kept unchanged.
						dynamic filterResult = python.ExecuteExpression(((dynamic)_selectedStreamOperation).Script.Value, item, this);
						if (filterResult is List<ReportDataItem>)
						{
							List<ReportDataItem> temp = filterResult as List<ReportDataItem>;
							if (temp != null)
							{
								listResult = temp;
							}
							else
							{
								return new List<ReportDataItem>();
							}
						}
						else if (filterResult is ReportDataItem)
						{
							// A single item is returned as is, without the parent link and flags
							// that list results get below.
							return filterResult;
						}
					}
					catch (Exception ex)
					{
						AddError(new FilterError() { Description = "Exception: " + ex.Message, Filter = this, Name = "(" + this.Name + ") " + this.Signature, Timestamp = DateTime.Now});
						env.Log.Error("Failed stream operation: " + _selectedStreamOperation.Caption.ToString() + " ID: " + _selectedStreamOperation.ID.ToString(), ex, "StreamOperation");
						// On a script error the item is replaced by an empty list, which drops it
						// from the parent's merged children.
						return new List<ReportDataItem>();
					}


				}
			}
			else
			{
				listResult = ReportModel.GroupByDimension(item.DimensionIntervals, SelectedStreamOperation.ID).ToList();
			}

			if (listResult != null)
			{
				// Each result copies the item's base data through ShallowCopyEmpty, points back to
				// it as Parent and is marked grouped, before being sorted by GroupSortKey.
				listResult.ForEach(x => { ReportDataItem.ShallowCopyEmpty(item, x); x.Parent = item; x.IsGrouped = true; });
				if (OrderAscending)
				{
					listResult = listResult.OrderBy(x => x.GroupSortKey).ToList();
				}
				else
				{
					listResult = listResult.OrderByDescending(x => x.GroupSortKey).ToList();
				}
			}
			return listResult;
		}

		bool _orderAscending = true;
		bool _dimensionsOnTop = false;
		bool _dimensionsOnBottom = false;
		[FilterSetting()]
		public bool OrderAscending {
			get {
				return _orderAscending;
			}
			set {
				if (_orderAscending != value) {
					_orderAscending = value;
					// The filter is rerun before the change notification is raised.
					ExecuteFilter();
					NotifyPropertyChangedGUI(() => OrderAscending);
				}
			}
		}

		ObservableCollection<object> _combinedStreamOps = new ObservableCollection<object>();

		/// <summary>
		/// Signature of another stream operation filter whose selected operation this one follows;
		/// the match is not case-sensitive.
		/// </summary>
		string _inheritFrom = "";
		[FilterSetting()]
		public string InheritFrom {
			get {
				return _inheritFrom;
			}
			set {
				if (_inheritFrom != value) {
					_inheritFrom = value;
					NotifyPropertyChangedGUI(() => InheritFrom);
				}
			}
		}

		bool _byPass = false;
		/// <summary>
		/// When true ApplyFilter does nothing, and FilteredSource keeps its last result or falls
		/// back to Source. Changing it does not rerun the filter.
		/// </summary>
		[FilterSetting()]
		public bool ByPass {
			get {
				return _byPass;
			}
			set {
				if (_byPass != value) {
					_byPass = value;
					NotifyPropertyChangedGUI(() => ByPass);
				}
			}
		}

		[Browsable(false)]
		public IEnumerable<IRSProxyItem> AvailableStreamOperations {
			get {
				if (ActiveStreamOperationCollection != null) {
					return ((dynamic)ActiveStreamOperationCollection).Children;
				}
				return null;
			}
		}

		protected override void ApplyFilter() {
			if (ByPass == false) {

				if (String.IsNullOrWhiteSpace(_inheritFrom) == false) {
					// The filter to inherit from is looked up in the applied filters of the first
					// source item only; with an empty Source nothing is inherited.
					object filter = Source.FirstOrDefault()?.AppliedFilters.FirstOrDefault(x => x is StreamOperationsViewModel && (x as StreamOperationsViewModel).Signature.ToLower() == _inheritFrom.ToLower());
					if (filter != null) {
						IRSProxyItem selectedStreamOperation = (filter as StreamOperationsViewModel).SelectedStreamOperation;
						if (selectedStreamOperation != _selectedStreamOperation) {
							// The field is set directly rather than through the property, so this
							// does not start ExecuteFilter again from inside the filter run.
							_selectedStreamOperation = selectedStreamOperation;
							NotifyPropertyChangedGUI(() => SelectedStreamOperation);
						}
					}
				}

				if (_selectedStreamOperation == null) {
					return;
				}


				// Operations that define ComputeInGUIThread as true run synchronously on the
				// dispatcher, with 60000 passed as the wait limit.
				if (_selectedStreamOperation.PropertyExist("ComputeInGUIThread")) {
					if (((dynamic)_selectedStreamOperation).ComputeInGUIThread) {
						dispatcherHelper.InvokeSynchronized(() => { ApplyStreamOperation(); }, 60000);
						return;
					}
				}
				ApplyStreamOperation();
			}
		}

		private void ApplyStreamOperation() {
			List<ReportDataItem> temp = new List<ReportDataItem>();

			// ComputeFromRoot scripts get the whole Source at once instead of one item at a time.
			if (_selectedStreamOperation.EntityTypeID == RSEntityTypes.RSStreamOperation && ((dynamic)_selectedStreamOperation).ComputeFromRoot) {
				if (String.IsNullOrWhiteSpace(((dynamic)_selectedStreamOperation).Script.Value) == false) {
					try {
						dynamic filterResult = python.ExecuteExpression(((dynamic)_selectedStreamOperation).Script.Value, Source, this);
						if (filterResult is List<ReportDataItem>) {
							temp.AddRange(filterResult as List<ReportDataItem>);
						}
						else if (filterResult is ReportDataItem) {
							temp.Add(filterResult as ReportDataItem);
						}
						// Sorting is applied only when the script produced more than one item.
						if (temp.Count > 1) {
							if (OrderAscending) {
								FilteredSource = temp.OrderBy(x => x.GroupSortKey).ToList();
							}
							else {
								FilteredSource = temp.OrderByDescending(x => x.GroupSortKey).ToList();
							}
						}
                        else {
                            FilteredSource = temp;
                        }
					}
					catch (Exception ex) {
						// On failure the error is recorded and logged, and FilteredSource keeps
						// its previous value.
						AddError(new FilterError() { Description = "Exception: " + ex.Message, Filter = this, Name = "(" + this.Name + ") " + this.Signature, Timestamp = DateTime.Now});
						env.Log.Warning("Failed stream operation: " + _selectedStreamOperation.Caption.ToString() + " ID: " + _selectedStreamOperation.ID.ToString(), ex, "ApplyStreamOperation");
					}
				}
			}
			else {
				if (Source.Count() > 0) {
					bool anyChanges = false;
					// The depth of the whole source is computed once, so childless groups are only
					// processed at the deepest level found anywhere.
					int depth = GetDepth(Source);
					foreach (var sourceItem in Source) {
						// Each source item is copied before processing, so StreamOperation changes
						// the copy's children and flags and not the source item.
						ReportDataItem item = new ReportDataItem(sourceItem);
						object result = StreamOperation(item, 0, depth);
						if (result is List<ReportDataItem>) {
							temp.AddRange(result as List<ReportDataItem>);
						} else if (result is ReportDataItem) {
							temp.Add(result as ReportDataItem);
							anyChanges = true;
						} else if (result == null) {
							temp.Add(item);
						}
					}
					if (anyChanges) {
						if (OrderAscending){
							FilteredSource = temp.OrderBy(x => x.GroupSortKey).ToList();
						} else {
							FilteredSource = temp.OrderByDescending(x => x.GroupSortKey).ToList();
						}

					} else {
						FilteredSource = temp;
					}
				}
				else {
					// An empty Source gives an empty result instead of falling back to Source.
					FilteredSource = temp;
				}
			}
		}
	}
}
