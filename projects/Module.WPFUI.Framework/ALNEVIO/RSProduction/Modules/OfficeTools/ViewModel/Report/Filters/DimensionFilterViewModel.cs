/*
 * Lets the user pick one dimension type and some entities of that type, then narrows the report
 * data to the dimension intervals linked to those entities. Assigning Source rebuilds the
 * dimension list, then the entity list, and may restore an earlier choice from the saved string of
 * the form "dimensionGuid:entityGuid:entityGuid". The selection commands and property setters mark
 * pending work in HasInformationToForward and call ExecuteFilter at once only while
 * AllowAutoExecution is on. ApplyFilter reads the shared _selectedDimension and _availableEntities
 * to build FilteredSource. Checkboxes created in the constructor keep ExcludedDimensions, which
 * hides dimension types from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Telerik.Windows.Controls;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;
using System.ComponentModel;
using System.Windows;
using Microsoft.Practices.Unity;
using Prism.Regions;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class DimensionFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// ParseSettings writes this field directly and skips the property setter, so restoring a
        /// saved choice neither rebuilds through the setter nor triggers ExecuteFilter.
        /// </summary>
        private Dimension _selectedDimension;
        /// <summary>
        /// Raw pending-work flag; the public HasInformationToForward masks it to false while auto
        /// execution is on, and AllowAutoExecution reads it unmasked when switching on.
        /// </summary>
        private bool _hasInformationToForward;
        /// <summary>
        /// Set when auto execution is switched off, so that after the one pass forced by
        /// ForwardData, ApplyFilter turns allowExecution back off.
        /// </summary>
        private bool _runningSinglePass;
        /// <summary>
        /// Saved selection string kept only for ParseSettings; the FilteredObjectsSetting getter
        /// ignores it and rebuilds the string from the live selection.
        /// </summary>
        private string _filteredObjectsSetting;
        private bool _showAllDimensionTypes;

        private List<IRSProxyItem> _excludedDimensions = new List<IRSProxyItem>();

        /// <summary>
        /// Stays true until ParseSettings runs to its end, which lets ShallReloadSettings allow one
        /// parse even when the filter is dirty and the combo is shown.
        /// </summary>
        private bool _settingsNeverParsed = true;
        private ObservableCollection<Dimension> _availableDimensions = new ObservableCollection<Dimension>();
        private ObservableCollection<SelectableListItem<IRSProxyItem>> _availableEntities = new ObservableCollection<SelectableListItem<IRSProxyItem>>();

        private bool _showComboDuringRendering = true;
        private bool _wrapPanelView;

        public DimensionFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            SelectionChanged = new RelayCommand(SelectionChangedAction);

            // Only a backend that is new gets this default size; an existing one keeps the size it
            // already has.
            if (HasBackend && BackendInstance.IsNew)
            {
                Width = 250;
                Height = 120;
            }
          
            // Sets the allowExecution field rather than the property, so no notifications are
            // raised and _runningSinglePass is untouched; when that flag is set, ApplyFilter
            // clears allowExecution again after this pass.
            ForwardData = new RelayCommand(() =>
                {
                    allowExecution = true;
                    ExecuteFilter();
                });

            ToggleInformationForwarding = new RelayCommand(() => { AllowAutoExecution = !AllowAutoExecution; });

            InvertSelection = new RelayCommand(InvertSelectionAction);
            ClearSelection = new RelayCommand(ClearSelectionAction);

            // One checkbox per known dimension type, whose Content is the proxy item for that
            // type; the handlers cast Content back to IRSProxyItem to rebuild ExcludedDimensions.
            List<CheckBox> checkboxes = model.AllDimensionTypes.Select(x => new CheckBox()
                {
                    Content = model.GetItem(x.EntityTypeID),
                    IsChecked = ExcludedDimensions.FirstOrDefault(y => y.ID == x.EntityTypeID) != null
                }).ToList();

            DimensionsCheckBox = checkboxes;
            // Handlers attached here are detached in Dispose, so the two loops must cover the same
            // DimensionsCheckBox list.
            foreach (CheckBox c in DimensionsCheckBox)
            {
                c.Checked += box_Checked;
                c.Unchecked += box_Unchecked;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (CheckBox c in DimensionsCheckBox)
                {
                    c.Checked -= box_Checked;
                    c.Unchecked -= box_Unchecked;
                }
            }

            base.Dispose(disposing);
        }

        private void box_Checked(object sender, RoutedEventArgs e)
        {
            // Rebuilds the whole list from every checked box instead of adding one, so the list
            // follows checkbox order and cannot hold a type twice; the new exclusions take effect
            // only at the next dimension rebuild.
            ExcludedDimensions = DimensionsCheckBox.Where(x => x.IsChecked.GetValueOrDefault()).Select(x => (IRSProxyItem) x.Content).ToList();
        }

        void box_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same rebuild as box_Checked, so checking and unchecking give the same result for the
            // same box states.
            ExcludedDimensions = DimensionsCheckBox.Where(x => x.IsChecked.GetValueOrDefault()).Select(x => (IRSProxyItem)x.Content).ToList();
        }

        
        [Browsable(false)]
        public List<CheckBox> DimensionsCheckBox { get; set; }

       
        /// <summary>
        /// The setter only stores the list and raises no notification; the dimension list changes
        /// only when UpdateAvailableDimensions runs again.
        /// </summary>
        [FilterSetting(true)]
        [Browsable(false)]
        public List<IRSProxyItem> ExcludedDimensions
        {
            get { return _excludedDimensions; }
            set { _excludedDimensions = value; }
        }

        /// <summary>
        /// Flips every entity, disabled ones included; ToList takes a copy so the collection is not
        /// changed while it is enumerated.
        /// </summary>
        private void InvertSelectionAction()
        {
            _availableEntities.ToList().ForEach(x => x.IsSelected = !x.IsSelected);
            HasInformationToForward = true;
            if (AllowAutoExecution) ExecuteFilter();
            // Per-item NotifySelection runs on the dispatcher after the filter may have run, so
            // the view redraws the flipped checkboxes and the derived setting string.
            dispatcherHelper.Invoke(() =>
                {
                    _availableEntities.ToList().ForEach(x => x.NotifySelection());
                    NotifyPropertyChangedGUI(() => FilteredObjectsSetting);
                    NotifyPropertyChangedGUI(() => HasSelection);
                });
        }

        public RelayCommand ClearSelection { get; set; }

        private void ClearSelectionAction()
        {
            // Unlike InvertSelectionAction this only ever deselects, so afterwards HasSelection is
            // false and ApplyFilter passes all data through.
            _availableEntities.ToList().ForEach(x => x.IsSelected = false);
            HasInformationToForward = true;
            if (AllowAutoExecution) ExecuteFilter();
            dispatcherHelper.Invoke(() =>
            {
                _availableEntities.ToList().ForEach(x => x.NotifySelection());
                NotifyPropertyChangedGUI(()=>FilteredObjectsSetting);
                NotifyPropertyChangedGUI(()=>HasSelection);
            });
        }

        [Browsable(false)]
        public RelayCommand SelectionChanged { get; set; }

        /// <summary>
        /// Notifications come first here, and then the pending flag and the optional filter run,
        /// the reverse of the invert and clear actions.
        /// </summary>
        private void SelectionChangedAction()
        {
            dispatcherHelper.Invoke(() =>
            {
                NotifyPropertyChangedGUI(()=>FilteredObjectsSetting);
                NotifyPropertyChangedGUI(()=>HasSelection);
            });
            
            HasInformationToForward = true;
            if (AllowAutoExecution) ExecuteFilter();
        }

        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                return source;
            }
            set
            {
                // Marks pending work before the rebuild, so new data with auto execution off shows
                // the forward button.
                HasInformationToForward = true;
                source = value;

                // Dimensions are rebuilt before entities because UpdateAvailableDimensions keeps
                // any dimension type that a selected entity still belongs to, and that reads the
                // old entity list.
                UpdateAvailableDimensions();
                UpdateAvailableEntities();

                // A choice is restored from the saved string only here and at the start of
                // ApplyFilter, and only under the ShallReloadSettings conditions.
                if (ShallReloadSettings)
                {
                    ParseSettings();
                }
            }
        }

        private bool ShallReloadSettings
        {
            // True only when no dimension is chosen yet and a saved string exists, and the filter
            // is not dirty, the combo is hidden, or no parse has finished yet; for example, a
            // dirty filter with the combo shown parses once and after that leaves the user's
            // choice alone.
            get { return SelectedDimension == null && !string.IsNullOrEmpty(_filteredObjectsSetting) && (!IsDirty || !ShowComboDuringRendering || _settingsNeverParsed); } 
        }

        /// <summary>
        /// Without data, or with ShowAllDimensionTypes on, the list is the model's full set of
        /// types; otherwise it is the current list adjusted to the types that occur in the data.
        /// </summary>
        private void UpdateAvailableDimensions()
        {
            if (source != null)
            {
                /*
                 * Updates available dimensions with the dimensions in the current report data. It also makes this depend on ExcludedDimensions
                 */
                if (!_showAllDimensionTypes)
                {
                    List<Guid> excludedDimensionIDS = ExcludedDimensions.Select(x => x.ID).ToList();

                    // Starts from a new collection built from the current list minus excluded
                    // types, so the collection in use is not changed while it is still bound.
                    ObservableCollection<Dimension> availDimensions = new ObservableCollection<Dimension>(AvailableDimensions.Where(x => !excludedDimensionIDS.Contains(x.EntityTypeID)));

                    // availableGuids holds each dimension type key that occurs in any interval of
                    // any data item.
                    var availableGuids = source.SelectMany(ri => ri.DimensionIntervals).SelectMany(p => p.ConnectedDimensions.Keys).Distinct().ToList();
                    var guids = availDimensions.Select(d => d.EntityTypeID);
                    var common = guids.Intersect(availableGuids).ToList();
                    // selectedDims holds the types present in the data but not yet listed, and
                    // these are the ones added below.
                    var selectedDims = availableGuids.Except(common).ToList();


                    // Listed types absent from the data are dropped unless a selected entity has
                    // that type; for example, with list {A,B}, data keys {B,C} and a selected
                    // entity of type A, A and B stay and C is added.
                    var missing = guids.Except(common).Except(_availableEntities.Where(x => x.IsSelected).Select(x => x.Item.EntityTypeID)).ToList();

                    foreach (Guid id in missing)
                    {
                        Dimension dimToRemove = availDimensions.FirstOrDefault(d => d.EntityTypeID == id);
                        availDimensions.Remove(dimToRemove);
                    }


                    List<Dimension> toAdd = new List<Dimension>();
                    foreach (Guid id in selectedDims)
                    {
                        // The item is read through dynamic, so its ID and Caption are resolved at
                        // runtime.
                        dynamic obj = model.GetItem(Guid.Empty, id, false);
                        Dimension newdim = new Dimension
                                           {
                                               EntityTypeID = obj.ID,
                                               Name = obj.Caption
                                           };

                        toAdd.Add(newdim);
                    }
                    // Only the new types are sorted by name and appended after the kept ones, so
                    // the full list is not sorted as a whole.
                    foreach (Dimension sortedDim in toAdd.OrderBy(x => x.Name))
                    {
                        if (ExcludedDimensions.FirstOrDefault(y => y.ID == sortedDim.EntityTypeID) == null)
                        {
                            availDimensions.Add(sortedDim);
                        }
                    }
                    _availableDimensions = availDimensions;

                    NotifyPropertyChangedGUI(() => AvailableDimensions);
                } 
                else
                {
                    GetAllDimensionTypes();
                }
            }
            else
            {
                GetAllDimensionTypes();
            }
        }

        private void GetAllDimensionTypes()
        {
            if (model != null) { 
                // Hands over the model's own collection; the AvailableDimensions setter raises no
                // notification, so callers such as ShowAllDimensionTypes raise it themselves.
                dispatcherHelper.Invoke(() =>
                    {
                        AvailableDimensions = model.AllDimensionTypes;
                    });
            }
        }


        public ObservableCollection<Dimension> AvailableDimensions
        {
            get { return _availableDimensions; }
            set { _availableDimensions = value; }
        }

        public Dimension SelectedDimension
        {
            get { return _selectedDimension; }
            set
            {
                // Guarded against the same value, so picking the current dimension again does not
                // rebuild the entity list.
                if (_selectedDimension != value)
                {
                    // Captured before the rebuild: when nothing was selected, the output was the
                    // whole data set, and switching dimensions adds only unselected entities, so
                    // the filter needs no new run.
                    bool selectionActive = AvailableEntities?.Any(f => f.IsSelected) ?? false;
                    _selectedDimension = value;
                    UpdateAvailableEntities();
                    HasInformationToForward = true;

                    // Both operands are plain bools, so the non-short-circuit & gives the same
                    // result as &&.
                    if(AllowAutoExecution & selectionActive)
                        ExecuteFilter();
                }
            }
        }

        /// <summary>
        /// Merges the current entity list with the entities of the chosen dimension in Source,
        /// which keeps existing items and their selection state where they still apply.
        /// </summary>
        private void UpdateAvailableEntities()
        {
            
            if (_selectedDimension != null)
            {
                // Works on a copy of the collection, but the items are shared, so the IsDisabled
                // reset below also changes the items of the bound list.
                ObservableCollection<SelectableListItem<IRSProxyItem>> availEntities = new ObservableCollection<SelectableListItem<IRSProxyItem>>(_availableEntities);
                try
                {
                    foreach (SelectableListItem<IRSProxyItem> disabled in availEntities)
                    {
                        disabled.IsDisabled = false;
                    }

                    // Distinct entities linked under the chosen dimension in any interval of any
                    // data item.
                    IEnumerable<IRSProxyItem> availableEntities = Source.SelectMany(ri => ri.DimensionIntervals)
                                                                        .Where(di => di.ConnectedDimensions.ContainsKey(_selectedDimension.EntityTypeID))
                                                                        .SelectMany(di => di.GetEntities(_selectedDimension.EntityTypeID)).Distinct();


                    var common = availEntities.Select(e => e.Item).Intersect(availableEntities).ToList();

                    // Despite its name, selectedEntities holds the listed entities that no longer
                    // occur in the data.
                    var selectedEntities = availEntities.Select(d => d.Item).Except(common).ToList();

                    var missing = availableEntities.Except(common).ToList();

                    foreach (IRSProxyItem entity in selectedEntities)
                    {
                        SelectableListItem<IRSProxyItem> sel = availEntities.FirstOrDefault(d => d.Item == entity);
                        // A vanished entity stays, marked disabled, only if it is selected and its
                        // type is the chosen dimension or a child of it in TypeHierarchy; every
                        // other vanished entity is removed.
                        if (sel.IsSelected)
                        {
                           
                            if (model.TypeHierarchy.GetChildren(SelectedDimension.EntityTypeID.ToString()).Contains(sel.Item.EntityTypeID.ToString()) ||
                                SelectedDimension.EntityTypeID == sel.Item.EntityTypeID)
                            {
                                sel.IsDisabled = true;
                                continue;
                            }
                        }
                        availEntities.Remove(sel);

                    }

                    // Entities new to the list are appended sorted by caption and start
                    // unselected.
                    foreach (IRSProxyItem unsel in missing.OrderBy(x=>x.Caption))
                    {
                        availEntities.Add(new SelectableListItem<IRSProxyItem>()
                                          {
                                            Caption = unsel.Caption, Item = unsel
                                          });
                    }

                    _availableEntities = availEntities;
                    
                    NotifyPropertyChangedGUI(() => AvailableEntities);

                }
                catch (Exception ex)
                {
                    env?.Log?.Error("While updating available entitites", ex, "DimensionFilterViewModel::UpdateAvailableEntities");
                }
            }
            else
            {
                // With no dimension chosen the list is emptied without a notification.
                _availableEntities = new ObservableCollection<SelectableListItem<IRSProxyItem>>();
            }
        }

        /// <summary>
        /// Restores the dimension and entity selection from the saved string; the return value is
        /// false on every path.
        /// </summary>
        private bool ParseSettings()
        {
            // Needs a populated dimension list, since the first part must match one of its
            // entries.
            if (!string.IsNullOrEmpty(_filteredObjectsSetting) && AvailableDimensions.Count > 0)
            {
                // For example, "D:E1:E2" picks dimension D and then selects E1 and E2;
                // Guid.ToString output contains no colon, so the split gives back each part.
                string[] pars = _filteredObjectsSetting.Split(new[] {":"}, StringSplitOptions.RemoveEmptyEntries);

                if (pars.Count() > 0)
                {
                    Guid dimObj;
                    if (Guid.TryParse(pars[0], out dimObj))
                    {
                        // If no entry matches, the field stays null.
                        _selectedDimension = AvailableDimensions.FirstOrDefault(x => x.EntityTypeID == dimObj);

                        if (_selectedDimension != null)
                        {
                            UpdateAvailableEntities();

                            if (AvailableEntities.Count > 0)
                            {
                                // Entity parts that do not parse or are not in the current list
                                // are skipped without error.
                                for (int i = 1; i < pars.Count(); i++)
                                {
                                    if (Guid.TryParse(pars[i], out dimObj))
                                    {
                                        SelectableListItem<IRSProxyItem> item =
                                            AvailableEntities.FirstOrDefault(x => x.Item.ID == dimObj);
                                        if (item != null)
                                        {
                                            item.IsSelected = true;
                                        }
                                    }
                                }
                            }

                            dispatcherHelper.Invoke(() =>
                            {
                                NotifyPropertyChanged(() => AvailableDimensions);
                                NotifyPropertyChanged(() => SelectedDimension);
                                NotifyPropertyChanged(() => AvailableEntities);
                                NotifyPropertyChanged(() => HasSelection);
                                
                                // IsDirty is cleared on the dispatcher after the notifications
                                // have been raised.
                                IsDirty = false;

                            });
                        } else
                        {
                            // An unknown dimension returns early without clearing
                            // _settingsNeverParsed, so a later Source assignment may try to parse
                            // again.
                            IsDirty = false;
                            return false;
                        }
                    }
                } 
            }
            // Reached after a successful restore and when the first part is not a GUID; either way
            // the saved string counts as parsed.
            IsDirty = false;
            _settingsNeverParsed = false;

            return false;
        }

        public RelayCommand InvertSelection { get; set; }

        public RelayCommand ToggleInformationForwarding { get; set; }


        public RelayCommand ForwardData { get; set; }

        public bool HasSelection
        {
            get
            {
                // Reads the live entity list, including disabled items kept because they are still
                // selected.
                return _availableEntities.FirstOrDefault(x => x.IsSelected) != null;
            }
        }

        public bool HasInformationToForward
        {
            // Always false while auto execution is on, since changes are applied at once and
            // nothing waits to be forwarded.
            get { return (_hasInformationToForward && !AllowAutoExecution); }
            set
            {
                // Compares against the masked getter, so with auto execution on, setting true
                // still raises a notification although the getter keeps returning false.
                bool oldvalue = HasInformationToForward;
                _hasInformationToForward = value;

                if (oldvalue != value)
                {
                    dispatcherHelper.Invoke(() => NotifyPropertyChangedGUI(() => HasInformationToForward));
                }
            }
        }

        public bool AllowAutoExecution
        {
            get { return allowExecution; }
            set
            {
                if (allowExecution != value)
                {
                    allowExecution = value;

                    // Switching on clears single-pass mode and applies any pending change at once;
                    // switching off sets single-pass mode for ForwardData.
                    if (value)
                    {
                        _runningSinglePass = false;

                        if(_hasInformationToForward)
                            ExecuteFilter();
                    }
                    else
                    {
                        _runningSinglePass = true;
                    }

                    dispatcherHelper.Invoke(() =>
                    {

                        NotifyPropertyChangedGUI(() => HasInformationToForward);
                        NotifyPropertyChangedGUI(() => AllowAutoExecution);
                    });
                }
            }
        }

        [FilterSetting]
        public string FilteredObjectsSetting
        {
            // Built from the live state, not from the stored field; for example, dimension D with
            // E1 and E2 selected gives "D:E1:E2", and no dimension gives null.
            get
            {
                string set = null;

                if (SelectedDimension != null)
                {
                    set = SelectedDimension.EntityTypeID.ToString();

                    foreach (IRSProxyItem p in _availableEntities.Where(e => e.IsSelected).Select(e => e.Item))
                    {
                        set += ":" + p.ID.ToString();
                    }
                }

                return set;
            }
            // Stores the raw string without parsing; parsing waits for ShallReloadSettings at the
            // next Source assignment or filter run.
            set { _filteredObjectsSetting = value; }
        }


        public ObservableCollection<SelectableListItem<IRSProxyItem>> AvailableEntities
        {
            get { return _availableEntities; }
            set { _availableEntities = value; }
        }

        public override string Name
        {
            get { return "Dimension filter"; }
        }

        [FilterSetting]
        public bool ShowComboDuringRendering
        {
            get
            {
                return _showComboDuringRendering;
            }
            set
            {
                if(_showComboDuringRendering != value)
                {
                    _showComboDuringRendering = value;
                    NotifyPropertyChangedGUI(() => ShowComboDuringRendering);
                }
            }
        }

        public Visibility ComboVisibilityDuringRendering
        {
            get
            {
                // Collapsed only when the combo is set hidden, a render context exists and it is
                // not in design mode; otherwise the combo is visible.
                if (!ShowComboDuringRendering && Context != null && !Context.DesignTimeMode)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }


        [FilterSetting]
        public bool ShowAllDimensionTypes
        {
            get
            {
                return _showAllDimensionTypes;
            }
            set
            {
                if (_showAllDimensionTypes != value)
                {
                    _showAllDimensionTypes = value;
                    NotifyPropertyChangedGUI(() => ShowAllDimensionTypes);
                    // Toggling rebuilds the dimension list at once, from the model's full set or
                    // from the current data.
                    UpdateAvailableDimensions();
                    NotifyPropertyChangedGUI(() => AvailableDimensions);
                }
            }
        }

        [FilterSetting]
        public bool WrapPanelView
        {
            get
            {
                return _wrapPanelView;
            }
            set
            {
                if (_wrapPanelView != value)
                {
                    _wrapPanelView = value;
                    NotifyPropertyChangedGUI(() => WrapPanelView);                    
                }
            }
        }

        public IEnumerable<IRSProxyItem> FilteredEntities
        {
            get
            {
                if (_availableEntities != null)
                {
                    // Returns a lazy query over the live collection, so later selection changes
                    // show up when it is enumerated.
                    return _availableEntities.Where(e => e.IsSelected).Select(e => e.Item);
                }
                return new List<IRSProxyItem>();
            }
        }
        
        internal override void OnReportLoaded()
        {
            base.OnReportLoaded();
        }

        protected override void ApplyFilter()
        {
            if (ShallReloadSettings)
            {
                ParseSettings();
            }

            // With no entities or none selected, every data item passes through as a new
            // ReportDataItem built from the original.
            if (_availableEntities.Count == 0 || _availableEntities.Count(e=> e.IsSelected ) == 0)
            {
                FilteredSource = Source.Select(x => new ReportDataItem(x)).ToList();
            }
            else
            {
                var selectedEntities = _availableEntities.Where(e => e.IsSelected).Select(e => e.Item);

                List<ReportDataItem> filter = new List<ReportDataItem>();

                // Items with no matching interval are left out of the result entirely.
                foreach (ReportDataItem dim in Source)
                {
                    ReportDataItem newItem = new ReportDataItem(dim);
                    List<DimensionInterval> dims = new List<DimensionInterval>();
                    foreach (DimensionInterval di in dim.DimensionIntervals)
                    {
                        // For each selected entity linked to an interval, that interval yields its
                        // own clone, so an interval linked to two selected entities appears twice,
                        // each copy carrying one entity.
                        foreach (IRSProxyItem unsel in selectedEntities)
                        {
                            // Created inside the entity loop, so availDims holds at most this one
                            // entity.
                            List<IRSProxyItem> availDims = new List<IRSProxyItem>();

                            if (di.ConnectedDimensions.ContainsKey(_selectedDimension.EntityTypeID) &&
                                di.
                                    ConnectedDimensions[_selectedDimension.EntityTypeID].Contains(unsel.ID))
                            {
                                availDims.Add(unsel);
                            }

                            if (availDims.Count > 0)
                            {
                                DimensionInterval myDi = di.Clone(true);
                                // The clone's list for the chosen dimension is emptied and later
                                // refilled with just the matching entity.
                                myDi.ConnectedDimensions[_selectedDimension.EntityTypeID].Clear();
                                
                                List<IRSProxyItem> entities = new List<IRSProxyItem>();

                                // For articles and production orders, the work-time and usage
                                // lists are rebuilt so that they keep only the entries that belong
                                // to the kept entity.
                                if (_selectedDimension.EntityTypeID == RSEntityTypes.RSArticle ||
                                    _selectedDimension.EntityTypeID == RSEntityTypes.RSProductionOrder)
                                {
                                    if (myDi.ConnectedDimensions.ContainsKey(RSEntityTypes.RSProducingUnitWorkTime))
                                    foreach (
                                        Guid guid in
                                            myDi.ConnectedDimensions[RSEntityTypes.RSProducingUnitWorkTime]
                                                .ToList())
                                    {
                                        // Work-time IDs are resolved to items first, because their
                                        // links to articles or orders are read from the item
                                        // objects; IDs that resolve to null are skipped.
                                        IRSProxyItem obj =
                                            Environment.Current.Model.GetItem(guid);
                                        if (obj != null)
                                        {
                                            entities.Add(obj);
                                        }
                                    }
                                    if (myDi.ConnectedDimensions.ContainsKey(RSEntityTypes.RSProducingUnitWorkTime))
                                    {
                                        myDi.ConnectedDimensions[RSEntityTypes.RSProducingUnitWorkTime].Clear();
                                    } 

                                    if (myDi.ConnectedDimensions.ContainsKey(RSEntityTypes.RSArticleUsage))
                                    {
                                        myDi.ConnectedDimensions[RSEntityTypes.RSArticleUsage].Clear();
                                    }

                                    if (myDi.ConnectedDimensions.ContainsKey(RSEntityTypes.RSOrderUsage))
                                    {
                                        myDi.ConnectedDimensions[RSEntityTypes.RSOrderUsage].Clear();
                                    }
                                }

                                foreach (IRSProxyItem item in availDims)
                                {
                                    myDi.ConnectedDimensions[_selectedDimension.EntityTypeID].Add(item.ID);

                                    if (_selectedDimension.EntityTypeID == RSEntityTypes.RSArticle)
                                    {
                                        foreach (IRSProxyItem obj in entities.ToList())
                                        {
                                            // An article usage matches through its Article, and an
                                            // order usage through its Order's Article, with each
                                            // reference checked for null before its ID is read.
                                            if ((obj.EntityTypeID == RSEntityTypes.RSArticleUsage && ((dynamic)obj).Article != null && ((dynamic)obj).Article.ID == item.ID) ||
                                                (obj.EntityTypeID == RSEntityTypes.RSOrderUsage && ((dynamic)obj).Order != null && ((dynamic)obj).Order.Article != null && ((dynamic)obj).Order.Article.ID == item.ID))
                                            {
                                                myDi.ConnectedDimensions[RSEntityTypes.RSProducingUnitWorkTime]
                                                    .Add(obj.ID);
                                                if (obj.EntityTypeID == RSEntityTypes.RSArticleUsage)
                                                {
                                                    myDi.ConnectedDimensions[RSEntityTypes.RSArticleUsage].Add(obj.ID);
                                                }
                                                else
                                                {
                                                    myDi.ConnectedDimensions[RSEntityTypes.RSOrderUsage].Add(obj.ID);
                                                }
                                                // A matched item is removed from entities so that no
                                                // later entity in availDims can claim it again.
                                                entities.Remove(obj);
                                            }
                                        }
                                    }
                                    else if (_selectedDimension.EntityTypeID == RSEntityTypes.RSProductionOrder)
                                    {
                                        foreach (IRSProxyItem obj in entities.ToList())
                                        {
                                            // For production orders, only order usages whose Order
                                            // is this entity are kept.
                                            if (obj.EntityTypeID == RSEntityTypes.RSOrderUsage && ((dynamic)obj).Order != null && ((dynamic)obj).Order.ID == item.ID)
                                            {
                                                myDi.ConnectedDimensions[RSEntityTypes.RSProducingUnitWorkTime]
                                                    .Add(obj.ID);
                                                myDi.ConnectedDimensions[RSEntityTypes.RSOrderUsage].Add(obj.ID);
                                                entities.Remove(obj);
                                            }
                                        }
                                    }
                                }
                                dims.Add(myDi);
                            }
                        }
                    }

                    if (dims.Count > 0)
                    {
                        newItem.DimensionIntervals = dims;
                        filter.Add(newItem);
                    }
                }
                FilteredSource = filter;
                // These notifications are raised only on the filtered path; the pass-through path
                // raises none.
                NotifyPropertyChangedGUI(() => AvailableDimensions);
                NotifyPropertyChangedGUI(() => SelectedDimension);
                NotifyPropertyChangedGUI(() => AvailableEntities);
                NotifyPropertyChangedGUI(() => HasSelection);
            }

            // Ends the one pass forced by ForwardData while auto execution is off, so later
            // changes wait again for a manual forward.
            if (_runningSinglePass)
            {
                allowExecution = false;
            }

            // Cleared last, after the output has been built, so the forward button hides only once
            // there is nothing left pending.
            HasInformationToForward = false;
        }
    }
}
