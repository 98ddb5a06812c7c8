/*
 * Backs a report grid view: it shows a report's rows either as ReportDataItem wrappers or as their
 * payload objects, narrows them to the selected items when filtering, and offers toolbar commands
 * that create, edit, soft-delete and save the underlying proxy items. Column layout (visibility,
 * order, sorting and grouping) and column filters are kept as serialized strings, so they can be
 * read back and restored. ApplyFilter runs a one-time setup once the view exists. That setup
 * deserializes the stored column settings, pushes the stored filters to the grid and subscribes to
 * grid events. The event handlers only raise change flags. The next LayoutUpdated pass runs
 * UpdateColumnSettings, which either applies stored settings to the grid or records the user's
 * changes into ColumnSettings, and then clears the flags.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using GalaSoft.MvvmLight.Command;
    using Library.DataProxy.Helpers;
    using Microsoft.Practices.Unity;
    using DataRepositoryShared;
    using SLPropertyGrid;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using Controllers;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
    using ALNEVIO.RSProduction.Framework.UI.Controls;
    using ALNEVIO.RSProduction.Framework.UI.Model;

    public class GridFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Serializer for the column settings package. ApplyFilter runs its one-time setup only
        /// when this is non-null.
        /// </summary>
        private ISerializeHelper _serializeHelper;
        private bool _enableCreateButton = true;
        /// <summary>
        /// The constructor wires these commands without a can-execute check, so the Enable* flags
        /// do not gate them in this class.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand Create { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand Edit { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand Delete { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand Save { get; set; }

        private bool _enableSaveButton = true;

        /// <summary>
        /// Saves every item currently in GridItems, not only the selected ones. Proxy items (the
        /// payload-bound case) are saved directly. ReportDataItem wrappers are unwrapped to their
        /// Payload when it is a proxy item. Anything else is skipped.
        /// </summary>
        private void SaveMethod()
        {
            foreach (var item in GridItems)
            {
                if (item is IRSProxyItem)
                    env.Model.Save(item as IRSProxyItem);
                else if (item is ReportDataItem
                         && (item as ReportDataItem).Payload is IRSProxyItem)
                {
                    env.Model.Save((item as ReportDataItem).Payload);
                }
            }
        }

        private bool _enableEditButton = true;
        private bool _enableDeleteButton = true;
        private bool _groupingEnabled = true;

        /// <summary>
        /// Soft-deletes each selected item after asking for confirmation, one item at a time. With
        /// three selected items the user sees three dialogs, and cancelling one skips only that
        /// item. Selected objects that are not proxy items, directly or through a ReportDataItem
        /// Payload, get no dialog.
        /// </summary>
        private void DeleteMethod()
        {
            foreach (var item in SelectedItems)
            {
                IRSProxyItem editObject = null;

                if (item is IRSProxyItem)
                    editObject = item as IRSProxyItem;
                else if (item is ReportDataItem
                         && (item as ReportDataItem).Payload is IRSProxyItem)
                {
                    editObject = (item as ReportDataItem).Payload as IRSProxyItem;
                }

                if (editObject != null)
                {
                    // The dialog text is the localized question, then the item's Caption, then
                    // "?".
                    var askforDelete = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString("GRIDVIEW_DELETE_QUESTION:sv-SE|Vill du ta bort |en-EN|Delete ", false);
                    var deleteCaption = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString("GRIDVIEW_DELETE_Caption:sv-SE|Ta bort objekt|en-EN|Delete object", false);
                    if (
                        MessageBox.Show(askforDelete + editObject.Caption + "?"
                                        ,
                                        deleteCaption,
                            MessageBoxButton.OKCancel)
                        == MessageBoxResult.OK)
                    {
                        // Deletion is expressed as setting Disabled and saving. No remove call is
                        // made here.
                        editObject.Disabled = true;
                        env.Model.Save(editObject);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the edit popup for the first selected item only. That item is either a proxy item
        /// itself or the proxy Payload of a ReportDataItem. With no selection, or any other item
        /// type, nothing happens.
        /// </summary>
        private void EditMethod()
        {
            if (SelectedItems.FirstOrDefault() is IRSProxyItem)
            {
                _windowController.ShowEditViewPopup(SelectedItems.FirstOrDefault() as IRSProxyItem);
            }
            else if (SelectedItems.FirstOrDefault() is ReportDataItem
                && (SelectedItems.FirstOrDefault() as ReportDataItem).Payload is IRSProxyItem)
            {
                _windowController.ShowEditViewPopup((SelectedItems.FirstOrDefault() as ReportDataItem).Payload);
            }
        }

        /// <summary>
        /// Asks the model for a new item of the entity type in SelectedType, using its ID, and
        /// opens it in the edit popup. With no type selected it does nothing.
        /// </summary>
        private void CreateMetod()
        {
            if (SelectedType != null)
            {
                var item = env.Model.CreateNew(SelectedType.ID);
                _windowController.ShowEditViewPopup(item);
            }
        }


        /// <summary>
        /// Height of the toolbar row: 48 when EnableToolBar is on, and 0 so the row takes no space
        /// when it is off.
        /// </summary>
        public System.Windows.GridLength EnableToolBarHeight
        {
            get
            {
                if (!EnableToolBar)
                    return new System.Windows.GridLength(0);
                return new System.Windows.GridLength(48);
            }
        }
        /// <summary>
        /// Collapsed rather than Hidden, so a disabled toolbar takes no layout space.
        /// </summary>
        public System.Windows.Visibility ToolBarVisibility
        {
            get
            {
                if (!EnableToolBar)
                    return System.Windows.Visibility.Collapsed;
                return System.Windows.Visibility.Visible;
            }
        }


        /// <summary>
        /// Stored flag with no change notification. The setter writes only when the value differs.
        /// </summary>
        private bool _exportToExcel;
        [FilterSetting]
        public bool ExportToExcel
        {
            get
            {
                return _exportToExcel;
            }
            set
            {
                if (value != _exportToExcel)
                {
                    _exportToExcel = value;
                }
            }
        }

        /// <summary>
        /// Backing fields. The Enable* button flags default to true and the toolbar, Excel and
        /// connect flags default to false.
        /// </summary>
        string _FilterSettingsString = "";
        bool _enableToolBar = false;
        bool _enableToExcelButton = false;
        bool _enableConnectButton = false;

        /// <summary>
        /// Ska toolbaren med knappar vara tillgänglig?
        /// </summary>
        [FilterSetting]
        [System.ComponentModel.Category("ToolBar")]
        public bool EnableToolBar
        {
            get { return _enableToolBar; }
            set
            {
                if (_enableToolBar != value)
                {
                    // Announces the derived ToolBarVisibility, which depends on this flag.
                    _enableToolBar = value;
                    NotifyPropertyChangedGUI(() => ToolBarVisibility);
                }
            }
        }

        /// <summary>
        /// Ska save knappen vara tillgänglig?
        /// </summary>
        [FilterSetting]
        [System.ComponentModel.Category("ToolBar")]
        public bool EnableSaveButton
        {
            get
            {
                return _enableSaveButton;
            }
            set
            {
                if (_enableSaveButton != value)
                {
                    _enableSaveButton = value;
                    NotifyPropertyChangedGUI(() => EnableSaveButton);
                }
            }
        }

        /// <summary>
        /// Ska Toexcel knappen vara tillgänglig?
        /// </summary>
        [FilterSetting]
        [System.ComponentModel.Category("ToolBar")]
        public bool EnableToExcelButton
        {
            get
            {
                return _enableToExcelButton;
            }
            set
            {
                if (_enableToExcelButton != value)
                {
                    _enableToExcelButton = value;
                    NotifyPropertyChangedGUI(() => EnableToExcelButton);
                }
            }
        }

        [FilterSetting]
        [System.ComponentModel.Category("ToolBar")]
        public bool EnableCreateButton
        {
            get
            {
                return _enableCreateButton;
            }
            set
            {
                if (_enableCreateButton != value)
                {
                    _enableCreateButton = value;
                    NotifyPropertyChangedGUI(() => EnableCreateButton);
                }
            }
        }

        [FilterSetting]
        [System.ComponentModel.Category("ToolBar")]
        public bool EnableConnectButton
        {
            get
            {
                return _enableConnectButton;
            }
            set
            {
                if (_enableConnectButton != value)
                {
                    _enableConnectButton = value;
                    NotifyPropertyChangedGUI(() => EnableConnectButton);
                }
            }
        }

        [FilterSetting]
        [System.ComponentModel.Category("ToolBar")]
        public bool EnableEditButton
        {
            get
            {
                return _enableEditButton;
            }
            set
            {
                if (_enableEditButton != value)
                {
                    _enableEditButton = value;
                    NotifyPropertyChangedGUI(() => EnableEditButton);
                }
            }
        }

        [FilterSetting]
        [System.ComponentModel.Category("ToolBar")]
        public bool EnableDeleteButton
        {
            get
            {
                return _enableDeleteButton;
            }
            set
            {
                if (_enableDeleteButton != value)
                {
                    _enableDeleteButton = value;
                    NotifyPropertyChangedGUI(() => EnableDeleteButton);
                }
            }
        }

        /// <summary>
        /// Raw string behind FilterDescriptors. Assigning it directly replaces the stored filters
        /// but does not touch the grid; stored filters reach the grid only during ApplyFilter's
        /// one-time setup.
        /// </summary>
        [FilterSetting]
        public string FilterSettingsString
        {
            get
            {
                return _FilterSettingsString;
            }
            set
            {
                _FilterSettingsString = value;
            }
        }

        /// <summary>
        /// When true, GridItems exposes each row's Payload instead of the ReportDataItem.
        /// SelectedItems is then expected to hold payloads, which ApplyFilter maps back to rows.
        /// </summary>
        private bool _bindToPayload;

        [FilterSetting]
        public bool BindToPayload
        {
            get { return _bindToPayload; }
            // Switching modes invalidates everything tied to the old item shape. The selection is
            // cleared in place because it holds the other kind of object. The payload cache is
            // dropped so GridItems rebuilds it on its next read. Both properties are then
            // announced.
            set
            {
                _bindToPayload = value;
                _selectedItems.Clear();
                _builtItems = null;
                NotifyPropertyChangedGUI(() => GridItems);
                NotifyPropertyChangedGUI(() => SelectedItems);
            }
        }

        /// <summary>
        /// The setter does not notify. The value is announced once, at the end of ApplyFilter's
        /// one-time setup.
        /// </summary>
        [FilterSetting]
        public bool GroupingEnabled
        {
            get { return _groupingEnabled; }
            set
            {
                _groupingEnabled = value;
            }
        }

        /// <summary>
        /// Holds the string assigned through ColumnSettingsString until ApplyFilter deserializes it
        /// during its one-time setup.
        /// </summary>
        private string _columnSettingsInitString = "";
        [BrowsableAttribute(false)]
        [FilterSetting]
        public string ColumnSettingsString
        {
            // Reading serializes the live ColumnSettings list. Writing only stores a string for
            // the first ApplyFilter. A value written after setup is therefore not read back and
            // not applied.
            get
            {
                return _serializeHelper
                    .SerializeNonRSPObject(new ColumnSettingsPackage()
                    {
                        SettingsList = ColumnSettings
                    });
            }
            set
            {
                _columnSettingsInitString = value;
            }
        }

        private IRSProxyItem _Selectedtype;

        /// <summary>
        /// Entity type used by the create command. Notifies only when the reference actually
        /// changes.
        /// </summary>
        [FilterSetting]
        public IRSProxyItem SelectedType
        {
            get
            {
                return _Selectedtype;
            }
            set
            {
                if (_Selectedtype != value)
                {
                    _Selectedtype = value;
                    NotifyPropertyChangedGUI(() => SelectedType);
                }
            }
        }

        private IWindowController _windowController;


        /// <summary>
        /// Wrapper around the settings list that ColumnSettingsString serializes and ApplyFilter
        /// deserializes.
        /// </summary>
        public class ColumnSettingsPackage
        {
            public List<ColumnSetting> SettingsList { get; set; }
        }

        public class ColumnSetting
        {
            public string ColumnName { get; set; }

            /// <summary>
            /// Order in the datagrid.
            /// </summary>
            [Display(AutoGenerateField = false)]
            public int DisplayOrder { get; set; }

            [Display(AutoGenerateField = false)]
            public bool Sorted { get; set; }

            [Display(AutoGenerateField = false)]
            public bool SortedAscending { get; set; }

            [Display(AutoGenerateField = false)]
            public bool Grouped { get; set; }

            /// <summary>
            /// order in sorting
            /// </summary>
            [Display(AutoGenerateField = false)]
            public int SortOrder { get; set; }

            /// <summary>
            /// Forced onto the matching grid column on every settings pass, so editing it changes
            /// whether the column shows.
            /// </summary>
            public bool Visibility { get; set; }


            /// <summary>
            /// Lets lists and editors show the setting by its column name.
            /// </summary>
            public override string ToString()
            {
                return ColumnName;
            }
        }

        /// <summary>
        /// Synlighet av grupperna i gridvy
        /// </summary>
        public enum GridGroupVisibility
        {
            Visible,
            VisibleInEditor,
            Disabled
        }

        /// <summary>
        /// Layout list. ApplyFilter replaces it wholesale when the stored settings deserialize, and
        /// CurrentColumnSettings appends entries for grid columns it has not seen.
        /// </summary>
        private List<ColumnSetting> _columnSettings = new List<ColumnSetting>();

        /// <summary>
        /// Gives a brand-new backing item a default size of 400 by 300, while existing items keep
        /// their stored size. Loads entity definitions sorted by Caption and binds the four toolbar
        /// commands.
        /// </summary>
        public GridFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, ISerializeHelper serializeHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            _serializeHelper = serializeHelper;
            _windowController = container.Resolve<IWindowController>();

            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    this.Width = 400;
                    this.Height = 300;
                }
            }

            EntityTypes = model.GetItems(RSEntityTypes.RSEntityDefinition, true).OrderBy(x => x.Caption).ToList();
            Create = new RelayCommand(CreateMetod);
            Edit = new RelayCommand(EditMethod);
            Delete = new RelayCommand(DeleteMethod);
            Save = new RelayCommand(SaveMethod);
        }

        [BrowsableAttribute(false)]
        public List<ColumnSetting> ColumnSettings
        {
            get { return _columnSettings; }
            set { _columnSettings = value; }
        }

        /// <summary>
        /// Each read deserializes a fresh list from FilterSettingsString, so editing the returned
        /// list stores nothing; assign a list to the setter instead. A null or empty string yields
        /// an empty list.
        /// </summary>
        public List<RSGrid.FilterSetting> FilterDescriptors
        {
            get
            {
                if (FilterSettingsString == null || FilterSettingsString == "")
                    return new List<RSGrid.FilterSetting>();
                return RSGrid.FilterSettingPackage.Deserialize(FilterSettingsString)
                    .SettingsList;
            }
            set
            {
                FilterSettingsString = RSGrid.FilterSettingPackage.Serialize(
                    new RSGrid.FilterSettingPackage()
                    {
                        SettingsList = value
                    });
            }
        }

        /// <summary>
        /// Current selection. When it is non-empty, ApplyFilter narrows FilteredSource to these
        /// items.
        /// </summary>
        private List<object> _selectedItems = new List<object>();

        [BrowsableAttribute(false)]
        public List<object> SelectedItems
        {
            get { return _selectedItems; }
            // Assigning a new list calls ExecuteFilter. Changing the existing list in place, as
            // BindToPayload does with Clear, does not.
            set
            {
                _selectedItems = value;
                ExecuteFilter();
            }
        }

        [BrowsableAttribute(false)]
        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                return base.Source;
            }
            // A new source invalidates the payload cache and announces GridItems, so bindings read
            // it again.
            set
            {
                base.Source = value;
                _builtItems = null;
                NotifyPropertyChangedGUI(() => GridItems);
            }
        }

        /// <summary>
        /// Lazily built payload list. Null means it is rebuilt on the next GridItems read in
        /// payload mode.
        /// </summary>
        List<object> _builtItems = null;

        [BrowsableAttribute(false)]
        public IEnumerable<object> GridItems
        {
            // In payload mode this returns null while Source is null, and otherwise the cached
            // payload list, built on first read. Outside payload mode it returns Source unchanged.
            get
            {
                if (_bindToPayload)
                {
                    if (Source != null)
                    {
                        if (_builtItems == null)
                        {
                            BuildItems();
                        }
                        return _builtItems;
                    }
                    return null;
                }
                else return Source;
            }
        }

        /// <summary>
        /// Returns one setting per grid column, in the grid's column order. As a side effect it
        /// adds settings for unknown columns to ColumnSettings, seeded from the column's current
        /// DisplayIndex and IsVisible. Settings for columns no longer in the grid stay in
        /// ColumnSettings but are not returned. Without a View it returns an empty list.
        /// </summary>
        public List<ColumnSetting> CurrentColumnSettings
        {
            get
            {
                if (View != null)
                {
                    var result = new List<ColumnSetting>();
                    // The view is reached dynamically. It must expose grdGridView holding an
                    // RSGrid, or the call fails at run time.
                    var grid = (RSGrid)((dynamic)View).grdGridView;
                    foreach (var column in grid.Columns)
                    {
                        var columnSetting = ColumnSettings.FirstOrDefault(x => x.ColumnName == column.UniqueName);
                        if (columnSetting == null)
                        {
                            columnSetting = new ColumnSetting()
                            {
                                ColumnName = column.UniqueName,
                                DisplayOrder = column.DisplayIndex,
                                Visibility = column.IsVisible,
                            };
                            ColumnSettings.Add(columnSetting);
                        }
                        result.Add(columnSetting);
                    }
                    return result;
                }
                return new List<ColumnSetting>();
            }
        }

        /// <summary>
        /// Takes a snapshot of each source row's Payload, in source order. Later changes to the
        /// rows show up only after the cache is reset.
        /// </summary>
        private void BuildItems()
        {
            _builtItems = new List<object>();
            Source
                .ToList()
                .ForEach(x =>
                {
                    _builtItems.Add(x.Payload);
                });
        }

        /// <summary>
        /// Set once the one-time setup in ApplyFilter finishes. Until then the grid event handlers
        /// ignore events.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Raised by the grid event handlers and consumed by the next UpdateColumnSettings pass.
        /// </summary>
        private bool _columnOrderChanged;
        private bool _columnSortingChanged;
        private bool _columnGroupingChanged;
        /// <summary>
        /// True while UpdateColumnSettings writes to the grid. Grid events raised in that time are
        /// not recorded as user changes.
        /// </summary>
        private bool _settingsChanging;
        /// <summary>
        /// Set when stored settings are loaded. It asks the next settings pass to push those
        /// settings onto the grid.
        /// </summary>
        private bool _initialOrderingSortingGrouping;
        /// <summary>
        /// Column from the last Sorted event. Used to give it the next SortOrder.
        /// </summary>
        private GridViewColumn _changedSortColumn;

        public List<IRSProxyItem> EntityTypes { get; set; }

        public override string Name
        {
            get { return "List"; }
        }

        /// <summary>
        /// Does work only when the grid has columns and at least one item and a change or restore
        /// flag is set. Otherwise the flags stay pending for a later layout pass. A single loop
        /// over the columns both applies stored settings and records user changes, depending on
        /// which flags are set.
        /// </summary>
        private void UpdateColumnSettings(RSGrid rSGrid)
        {
            if (rSGrid != null)
                if (rSGrid.Columns != null
                    && rSGrid.Columns.Count > 0
                    && rSGrid.ItemsSource.ToEnumerable<object>().Count() > 0)
            {
                if (_columnOrderChanged
                    || _columnSortingChanged
                    || _columnGroupingChanged
                    || _initialOrderingSortingGrouping)
                {
                    _settingsChanging = true;
                    var columns = new List<GridViewColumn>();

                    foreach (var column in rSGrid.Columns)
                    {
                        columns.Add(column);

                        var columnSetting = CurrentColumnSettings.FirstOrDefault(x => x.ColumnName == column.UniqueName);

                        // Visibility is enforced from the settings on every pass, whether or not
                        // this is a restore.
                        if (column.IsVisible != columnSetting.Visibility)
                            column.IsVisible = columnSetting.Visibility;

                        // Stored positions are applied only during a restore. Afterwards the
                        // grid's positions are recorded instead.
                        if (_initialOrderingSortingGrouping)
                            column.DisplayIndex = columnSetting.DisplayOrder;

                        if (_columnSortingChanged)
                        {
                            columnSetting.Sorted = column.SortingState != SortingState.None;
                            if (columnSetting.Sorted)
                                columnSetting.SortedAscending = column.SortingState == SortingState.Ascending;
                        }

                        if (_columnOrderChanged)
                            UpdateColumnOrder(column, columnSetting);

                        // If grouping changed, records whether a group descriptor targets this
                        // column. Otherwise the stored Grouped flag is pushed onto the grid by
                        // adding or removing a descriptor, so the grid and the setting match.
                        if (_columnGroupingChanged)
                        {
                            if (rSGrid.GroupDescriptors.Where(x => ((ColumnGroupDescriptor)x).Column.UniqueName == column.UniqueName).FirstOrDefault() == null)
                                columnSetting.Grouped = false;
                            else
                                columnSetting.Grouped = true;
                        }
                        else
                        {
                            var group = rSGrid.GroupDescriptors.FirstOrDefault(x => ((ColumnGroupDescriptor)x).Column == column);

                            if (columnSetting.Grouped && group == null)
                            {
                                var groupDescriptor = new ColumnGroupDescriptor();
                                groupDescriptor.Column = column;

                                rSGrid.GroupDescriptors.Add(groupDescriptor);
                            }
                            else
                                if (!columnSetting.Grouped && group != null)
                            {
                                rSGrid.GroupDescriptors.Remove(group);
                            }

                        }
                    }


                    // Rebuilds the sort descriptors in ascending SortOrder, so multi-column sort
                    // priority matches what was saved. Settings with Sorted false are skipped.
                    if (_initialOrderingSortingGrouping)
                    {
                        rSGrid.SortDescriptors.Clear();

                        foreach (var setting in CurrentColumnSettings.OrderBy(x => x.SortOrder))
                        {
                            var column = columns.Where(x => x.UniqueName == setting.ColumnName).FirstOrDefault();
                            if (setting.Sorted)
                            {
                                var sortDescriptor = new ColumnSortDescriptor();

                                sortDescriptor.Column = column;
                                sortDescriptor.SortDirection = setting.SortedAscending ? System.ComponentModel.ListSortDirection.Ascending : System.ComponentModel.ListSortDirection.Descending;

                                rSGrid.SortDescriptors.Add(sortDescriptor);
                            }
                        }
                    }

                    // Example: Date is sorted with SortOrder 1 and the user then sorts Name. Every
                    // unsorted column is reset to 0, and Name gets the maximum 1 plus one, which
                    // is 2. A later restore then sorts by Date first and Name second.
                    if (_columnSortingChanged)
                    {
                        foreach (var column in columns.Where(x => x.SortingState == SortingState.None))
                        {
                            CurrentColumnSettings.Where(x => x.ColumnName == column.UniqueName).FirstOrDefault().SortOrder = 0;
                        }

                        if (_changedSortColumn != null && _changedSortColumn.SortingState != SortingState.None)
                            CurrentColumnSettings.Where(x => x.ColumnName == _changedSortColumn.UniqueName).FirstOrDefault().SortOrder = CurrentColumnSettings.Max(x => x.SortOrder) + 1;
                    }

                    // Announces the serialized settings only after user-driven changes. A pure
                    // restore does not announce them.
                    if (_columnOrderChanged || _columnSortingChanged || _columnGroupingChanged)
                    {
                        NotifyPropertyChanged(() => ColumnSettingsString);
                    }

                    // Clears all flags together, so later layout passes do nothing until another
                    // grid event arrives.
                    _changedSortColumn = null;
                    _initialOrderingSortingGrouping = false;
                    _columnOrderChanged = false;
                    _columnSortingChanged = false;
                    _columnGroupingChanged = false;
                    _settingsChanging = false;
                }
            }
        }

        private void UpdateColumnOrder(GridViewColumn column, ColumnSetting setting)
        {
            setting.DisplayOrder = column.DisplayIndex;
        }

        /// <summary>
        /// LayoutUpdated fires on many layout passes, so the method leaves UpdateColumnSettings to
        /// return without work when nothing is pending.
        /// </summary>
        void GridFilterViewModel_LayoutUpdated(object sender, EventArgs e)
        {
            if (View != null)
            {
                var view = (RSGrid)((dynamic)View).grdGridView;
                UpdateColumnSettings(view);
            }
        }

        /// <summary>
        /// This handler and the Grouped and Sorted handlers only mark what changed. The recording
        /// happens in the next LayoutUpdated pass.
        /// </summary>
        void GridFilterViewModel_ColumnDisplayIndexChanged(object sender, GridViewColumnEventArgs e)
        {
            if (!_settingsChanging && _initialized)
            {
                _columnOrderChanged = true;
            }
        }

        void GridFilterViewModel_Grouped(object sender, GridViewGroupedEventArgs e)
        {
            if (!_settingsChanging && _initialized)
            {
                _columnGroupingChanged = true;
            }
        }

        void GridFilterViewModel_Sorted(object sender, GridViewSortedEventArgs e)
        {
            if (!_settingsChanging && _initialized)
            {
                _columnSortingChanged = true;
                // Remembered so the settings pass can give this column the next SortOrder.
                _changedSortColumn = e.Column;
            }
        }

        /// <summary>
        /// Reads the grid's current column filters back into FilterSettingsString and announces it.
        /// It has no _initialized check, but it is subscribed only during setup.
        /// </summary>
        void GridFilterViewModel_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            var grid = (RSGrid)((dynamic)View).grdGridView;
            FilterDescriptors = grid.GenerateColumnFilters().ToList();
            NotifyPropertyChanged(() => FilterSettingsString);
        }

        /// <summary>
        /// First does the one-time setup, which needs a View and a serializer. Then it sets
        /// FilteredSource from the current selection, or to Source when nothing is selected.
        /// </summary>
        protected override void ApplyFilter()
        {

            if (!_initialized && View != null && _serializeHelper != null)
            {
                ColumnSettingsPackage columnSettings = null;
                try
                {
                    if (_columnSettingsInitString.Length > 0)
                        columnSettings = _serializeHelper.DeserializeNonRSPObject<ColumnSettingsPackage>(_columnSettingsInitString);
                }
                catch (Exception ex)
                {
                    // Stored settings that cannot be read are logged and ignored, and the grid
                    // keeps its own layout.
                    env.Log.Error("", ex, "ApplyFilter");
                }

                if (columnSettings != null)
                {
                    ColumnSettings = columnSettings.SettingsList;
                    // A non-empty list triggers a restore on the next layout pass. An empty list
                    // leaves restoring off.
                    if (ColumnSettings.Count > 0)
                        _initialOrderingSortingGrouping = true;
                }

                if (View != null)
                {
                    if (FilterDescriptors != null)
                    {
                        // Grid work goes through dispatcherHelper because the grid is a UI object.
                        dispatcherHelper.InvokeSynchronized(() =>
                        {
                            var rsGrid = (RSGrid)((dynamic)View).grdGridView;
                            rsGrid.SetColumnFilters(FilterDescriptors);
                        }, 60000);
                    }

                    // Dispose removes these same five handlers.
                    dispatcherHelper.InvokeSynchronized(() =>
                    {
                        var rsGrid = (RSGrid)((dynamic)View).grdGridView;
                        rsGrid.Filtered += GridFilterViewModel_Filtered;
                        rsGrid.Sorted += GridFilterViewModel_Sorted;
                        rsGrid.Grouped += GridFilterViewModel_Grouped;
                        rsGrid.ColumnDisplayIndexChanged += GridFilterViewModel_ColumnDisplayIndexChanged;
                        rsGrid.LayoutUpdated += GridFilterViewModel_LayoutUpdated;
                    }, 60000);

                    NotifyPropertyChangedGUI(() => GroupingEnabled);
                }

                // From here on the handlers record user changes.
                _initialized = true;
            }

            if (_selectedItems != null
                && _selectedItems.Count() > 0)
            {
                if (BindToPayload)
                {
                    var filteredSource = new List<ReportDataItem>();

                    foreach (var item in _selectedItems)
                    {
                        // Maps each selected payload back to the first source row whose Payload
                        // equals it, and drops payloads that are not found. With two selected
                        // payloads and one of them no longer in Source, FilteredSource holds one
                        // row.
                        var sourceItem = Source.FirstOrDefault(x => x.Payload.Equals(item));
                        if (sourceItem != null)
                            filteredSource.Add(sourceItem);
                    }

                    FilteredSource = filteredSource;
                }
                else
                {
                    // Cast is lazy. In this mode the selection must hold ReportDataItem objects,
                    // or enumerating FilteredSource throws InvalidCastException.
                    FilteredSource = _selectedItems.Cast<ReportDataItem>();
                }
            }
            else
            {
                FilteredSource = Source;
            }
        }

        /// <summary>
        /// Detaches the five grid handlers before base disposal. The grid's delegates hold this
        /// view model, so it would keep receiving grid events otherwise.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (View != null)
            {
                var view = (RSGrid)((dynamic)View).grdGridView;
                view.Filtered -= GridFilterViewModel_Filtered;
                view.Sorted -= GridFilterViewModel_Sorted;
                view.Grouped -= GridFilterViewModel_Grouped;
                view.ColumnDisplayIndexChanged -= GridFilterViewModel_ColumnDisplayIndexChanged;
                view.LayoutUpdated -= GridFilterViewModel_LayoutUpdated;
            }
            base.Dispose(disposing);
        }
    }
}
