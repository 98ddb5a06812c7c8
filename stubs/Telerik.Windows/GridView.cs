// Stand-in for Telerik UI for WPF's RadGridView (Telerik.Windows.Controls, .GridView): an items control
// that holds its columns and descriptors and raises the events that the client's grids handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public enum SortingState { None, Ascending, Descending }

    public enum GridViewValidationMode { None, Default, InEditMode, InViewMode, InErrorState }

    public class GridViewColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(GridViewColumn), new PropertyMetadata(null));
        public static readonly DependencyProperty UniqueNameProperty =
            DependencyProperty.Register("UniqueName", typeof(string), typeof(GridViewColumn), new PropertyMetadata(null));
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(GridViewColumn), new PropertyMetadata(false));
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(GridViewColumn), new PropertyMetadata(true));
        public static readonly DependencyProperty CellTemplateProperty =
            DependencyProperty.Register("CellTemplate", typeof(DataTemplate), typeof(GridViewColumn), new PropertyMetadata(null));
        public static readonly DependencyProperty CellEditTemplateProperty =
            DependencyProperty.Register("CellEditTemplate", typeof(DataTemplate), typeof(GridViewColumn), new PropertyMetadata(null));
        public static readonly DependencyProperty SortingStateProperty =
            DependencyProperty.Register("SortingState", typeof(SortingState), typeof(GridViewColumn), new PropertyMetadata(SortingState.None));
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(GridViewLength), typeof(GridViewColumn), new PropertyMetadata(GridViewLength.Auto));

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public string UniqueName { get { return (string)GetValue(UniqueNameProperty); } set { SetValue(UniqueNameProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
        public DataTemplate CellTemplate { get { return (DataTemplate)GetValue(CellTemplateProperty); } set { SetValue(CellTemplateProperty, value); } }
        public DataTemplate CellEditTemplate { get { return (DataTemplate)GetValue(CellEditTemplateProperty); } set { SetValue(CellEditTemplateProperty, value); } }
        public SortingState SortingState { get { return (SortingState)GetValue(SortingStateProperty); } set { SetValue(SortingStateProperty, value); } }
        public GridViewLength Width { get { return (GridViewLength)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public int DisplayIndex { get; set; }
        public string SortMemberPath { get; set; }
        public string GroupMemberPath { get; set; }
        public string FilterMemberPath { get; set; }
        public Type FilterMemberType { get; set; }
        public bool IsFilterable { get; set; } = true;
        public bool IsSortable { get; set; } = true;
        public bool IsGroupable { get; set; } = true;
        public RadGridView DataControl { get; internal set; }

        private ColumnFilterDescriptor columnFilterDescriptor;
        public IColumnFilterDescriptor ColumnFilterDescriptor
        {
            get { return columnFilterDescriptor ?? (columnFilterDescriptor = new ColumnFilterDescriptor(this)); }
        }
    }

    public class GridViewBoundColumnBase : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }
        public Type DataType { get; set; }
        public string DataFormatString { get; set; }
        public GridViewValidationMode ValidatesOnDataErrors { get; set; }
    }

    public class GridViewDataColumn : GridViewBoundColumnBase { }

    public struct GridViewLength
    {
        public GridViewLength(double value) : this() { Value = value; }
        public double Value { get; private set; }
        /// <summary>
        /// A width of 0 counts as auto here, as does NaN. In Telerik, a length made from a number
        /// is a pixel width, so 0 is not auto.
        /// </summary>
        public bool IsAuto { get { return double.IsNaN(Value) || Value == 0; } }
        public static GridViewLength Auto { get { return new GridViewLength(double.NaN); } }
        public static implicit operator GridViewLength(double value) { return new GridViewLength(value); }
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        public GridViewColumn this[string uniqueName] { get { return this.FirstOrDefault(c => c.UniqueName == uniqueName); } }

        public void AddRange(IEnumerable<GridViewColumn> columns)
        {
            foreach (var c in columns.ToList()) Add(c);
        }
    }

    public class ColumnSortDescriptor : ISortDescriptor
    {
        public GridViewColumn Column { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class ColumnGroupDescriptor : IGroupDescriptor
    {
        public GridViewColumn Column { get; set; }
        public ListSortDirection? SortDirection { get; set; }
    }

    /// <summary>
    /// A column's filter: the distinct values picked and up to two operator filters. It joins the grid's
    /// FilterDescriptors once any part of it is set.
    /// </summary>
    public class ColumnFilterDescriptor : IColumnFilterDescriptor
    {
        public ColumnFilterDescriptor(GridViewColumn column)
        {
            Column = column;
            DistinctFilter = new DistinctValuesFilterDescriptor(Activate);
            FieldFilter = new FieldFilterDescriptor(Activate);
        }

        public GridViewColumn Column { get; private set; }
        public IDistinctValuesFilterDescriptor DistinctFilter { get; private set; }
        public IFieldFilterDescriptor FieldFilter { get; private set; }

        /// <summary>Set once any part of the filter is set.</summary>
        public bool IsActive { get; private set; }

        private void Activate()
        {
            IsActive = true;
            var grid = Column.DataControl;
            if (grid != null && !grid.FilterDescriptors.Contains(this)) grid.FilterDescriptors.Add(this);
        }
    }

    public partial class RadGridView : MultiSelector
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(RadGridView), new PropertyMetadata(false));
        public static readonly DependencyProperty AutoGenerateColumnsProperty =
            DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(RadGridView), new PropertyMetadata(true));
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RadGridView), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowGroupPanelProperty =
            DependencyProperty.Register("ShowGroupPanel", typeof(bool), typeof(RadGridView), new PropertyMetadata(true));
        public static readonly DependencyProperty RowIndicatorVisibilityProperty =
            DependencyProperty.Register("RowIndicatorVisibility", typeof(Visibility), typeof(RadGridView), new PropertyMetadata(Visibility.Visible));

        private readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        private readonly SortDescriptorCollection sortDescriptors = new SortDescriptorCollection();
        private readonly GroupDescriptorCollection groupDescriptors = new GroupDescriptorCollection();
        private readonly FilterDescriptorCollection filterDescriptors = new FilterDescriptorCollection();

        public RadGridView()
        {
            columns.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null) foreach (GridViewColumn c in e.NewItems) c.DataControl = this;
            };
        }

        private readonly ObservableCollection<object> selectedItems = new ObservableCollection<object>();

        /// <summary>The selected rows, kept in step with the selection.</summary>
        public new ObservableCollection<object> SelectedItems { get { return selectedItems; } }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            foreach (var item in e.RemovedItems) selectedItems.Remove(item);
            foreach (var item in e.AddedItems) selectedItems.Add(item);
            base.OnSelectionChanged(e);
        }

        public bool IsBusy { get { return (bool)GetValue(IsBusyProperty); } set { SetValue(IsBusyProperty, value); } }
        public bool AutoGenerateColumns { get { return (bool)GetValue(AutoGenerateColumnsProperty); } set { SetValue(AutoGenerateColumnsProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public bool ShowGroupPanel { get { return (bool)GetValue(ShowGroupPanelProperty); } set { SetValue(ShowGroupPanelProperty, value); } }
        public Visibility RowIndicatorVisibility { get { return (Visibility)GetValue(RowIndicatorVisibilityProperty); } set { SetValue(RowIndicatorVisibilityProperty, value); } }
        public bool CanUserDeleteRows { get; set; }
        public bool CanUserInsertRows { get; set; }
        public bool CanUserFreezeColumns { get; set; }
        public GridViewValidationMode ValidatesOnDataErrors { get; set; }
        public bool EnableColumnVirtualization { get; set; }
        public bool EnableRowVirtualization { get; set; }
        public DataLoadMode DataLoadMode { get; set; }
        public GridViewRowDetailsVisibilityMode RowDetailsVisibilityMode { get; set; }

        public GridViewColumnCollection Columns { get { return columns; } }
        public SortDescriptorCollection SortDescriptors { get { return sortDescriptors; } }
        public GroupDescriptorCollection GroupDescriptors { get { return groupDescriptors; } }
        public FilterDescriptorCollection FilterDescriptors { get { return filterDescriptors; } }

        public event EventHandler<GridViewAutoGeneratingColumnEventArgs> AutoGeneratingColumn;
        public event EventHandler<GridViewDataLoadingEventArgs> DataLoading;
        public event EventHandler<EventArgs> DataLoaded;
        public event EventHandler<FilterOperatorsLoadingEventArgs> FilterOperatorsLoading;
        public event EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem;
        public event EventHandler<GridViewRowEditEndedEventArgs> RowEditEnded;

        /// <summary>The row shown for the item; rows are not realized here, so this is null.</summary>
        public GridViewRowItem GetRowForItem(object item) { return null; }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            OnItemsCollectionChanged(Items, e);
        }

        protected virtual void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            var loading = DataLoading;
            if (loading != null) loading(this, new GridViewDataLoadingEventArgs());
            base.OnItemsSourceChanged(oldValue, newValue);
            if (AutoGenerateColumns && columns.Count == 0) GenerateColumns(newValue);
            var loaded = DataLoaded;
            if (loaded != null) loaded(this, EventArgs.Empty);
        }

        /// <summary>Builds one column per public property of the first item, asking AutoGeneratingColumn for each.</summary>
        private void GenerateColumns(IEnumerable source)
        {
            var first = source == null ? null : source.Cast<object>().FirstOrDefault();
            if (first == null) return;
            foreach (var p in TypeDescriptor.GetProperties(first).Cast<PropertyDescriptor>())
            {
                var column = new GridViewDataColumn { Header = p.Name, UniqueName = p.Name, DataType = p.PropertyType, DataMemberBinding = new Binding(p.Name) };
                var args = new GridViewAutoGeneratingColumnEventArgs(column);
                var handler = AutoGeneratingColumn;
                if (handler != null) handler(this, args);
                if (!args.Cancel) columns.Add(args.Column);
            }
        }

        /// <summary>Asks the FilterOperatorsLoading handlers which operators a column offers.</summary>
        public FilterOperatorsLoadingEventArgs RaiseFilterOperatorsLoading(GridViewColumn column, IEnumerable<FilterOperator> available)
        {
            var args = new FilterOperatorsLoadingEventArgs(column, available);
            var handler = FilterOperatorsLoading;
            if (handler != null) handler(this, args);
            return args;
        }

        /// <summary>Raises AddingNewDataItem and RowEditEnded for a row the user inserts.</summary>
        public object AddNewItem(object newItem)
        {
            var adding = new GridViewAddingNewEventArgs { NewObject = newItem };
            var handler = AddingNewDataItem;
            if (handler != null) handler(this, adding);
            if (adding.Cancel) return null;
            var ended = RowEditEnded;
            if (ended != null) ended(this, new GridViewRowEditEndedEventArgs(adding.NewObject, GridViewEditAction.Commit));
            return adding.NewObject;
        }
    }

    /// <summary>
    /// This tree list is only the flat grid, with no child rows or hierarchy. Telerik's tree list
    /// shows child items as rows that can be expanded.
    /// </summary>
    public class RadTreeListView : RadGridView { }

    public class GridViewAutoGeneratingColumnEventArgs : EventArgs
    {
        public GridViewAutoGeneratingColumnEventArgs(GridViewColumn column) { Column = column; }
        public GridViewColumn Column { get; set; }
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// This pager only holds its settings: nothing is paged, and PageIndex is a plain property that
    /// nothing reads. Telerik's pager splits Source into pages of PageSize items and moves between
    /// them as PageIndex changes.
    /// </summary>
    public class RadDataPager : Control
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IEnumerable), typeof(RadDataPager), new PropertyMetadata(null));
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(int), typeof(RadDataPager), new PropertyMetadata(0));

        public IEnumerable Source { get { return (IEnumerable)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public int PageSize { get { return (int)GetValue(PageSizeProperty); } set { SetValue(PageSizeProperty, value); } }
        public int PageIndex { get; set; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public enum DataLoadMode { Synchronous, Asynchronous }

    public enum GridViewRowDetailsVisibilityMode { Collapsed, Visible, VisibleWhenSelected }

    public enum GridViewEditAction { Cancel, Commit }

    public class GridViewRowItem : Control
    {
        public object Item { get; set; }
    }

    public class GridViewCellBase : ContentControl
    {
        public GridViewColumn Column { get; set; }
    }

    public class GridViewCell : GridViewCellBase { }

    public class GridViewRow : GridViewRowItem
    {
        private readonly List<GridViewCellBase> cells = new List<GridViewCellBase>();
        public IList<GridViewCellBase> Cells { get { return cells; } }
    }

    public class GridViewDataLoadingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class GridViewAddingNewEventArgs : EventArgs
    {
        public object NewObject { get; set; }
        public bool Cancel { get; set; }
    }

    public class GridViewRowEditEndedEventArgs : EventArgs
    {
        public GridViewRowEditEndedEventArgs(object editedItem, GridViewEditAction action) { EditedItem = editedItem; EditAction = action; }
        public object EditedItem { get; private set; }
        public GridViewEditAction EditAction { get; private set; }
    }

    public class FilterOperatorsLoadingEventArgs : EventArgs
    {
        public FilterOperatorsLoadingEventArgs(GridViewColumn column, IEnumerable<FilterOperator> available)
        {
            Column = column;
            AvailableOperators = new ObservableCollection<FilterOperator>(available ?? Enumerable.Empty<FilterOperator>());
        }

        public GridViewColumn Column { get; private set; }
        public ObservableCollection<FilterOperator> AvailableOperators { get; private set; }
        public FilterOperator DefaultOperator1 { get; set; }
        public FilterOperator DefaultOperator2 { get; set; }
    }
}
