/*
 * Extends the base grid view so its columns come either from a bound CustomColumns collection or
 * from automatic generation. GenerateGrid is the hub: item changes, DataLoaded and
 * CustomColumnsChanged all call it, and the fields isGenerated, generatedView and
 * customColumnCount decide whether a rebuild is due. With custom columns it clears the grid's
 * descriptors and columns, optionally applies generic cell templates, adds the columns and copies
 * in the sort and group descriptors. Without them, ExpandoObject rows switch on the built-in auto
 * generation, and other rows raise a routed event whose class handler builds columns from the
 * row's meta entity or from reflection. Filter state can be captured, reapplied and serialized,
 * and new proxy items are saved through their Model.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;

using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Utils;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;
using Library.DataProxy.Model;
using Library.GUIControls.Helpers;

using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using System.Timers;
using FilterOperator = Telerik.Windows.Data.FilterOperator;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSGrid : RadGridView
    {

        /// <summary>
        /// Raised by GenerateGrid only for rows that are not ExpandoObject. The static constructor
        /// registers AutoGenerateGrid as its class handler, so every RSGrid builds its columns this
        /// way when the event is raised.
        /// </summary>
        public static readonly RoutedEvent AutoGenerateColumnEvent = EventManager.RegisterRoutedEvent("AutoGenerateColumn", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSGrid));
        /// <summary>
        /// When true, GenerateGrid passes each custom column through SetGenericCellTemplate before
        /// adding it. The default is false, so custom columns keep whatever templates they already
        /// have.
        /// </summary>
        public static readonly DependencyProperty GenerateGenericCellContentProperty = DependencyProperty.Register("GenerateGenericCellContent", typeof(bool), typeof(RSGrid), new PropertyMetadata(false));
        public static readonly DependencyProperty PageControlProperty = DependencyProperty.Register("PageControl", typeof(RadDataPager), typeof(RSGrid), new PropertyMetadata(null));
        /// <summary>
        /// Registered under the name "CurrentViewID". GenerateGrid compares it with generatedView,
        /// so switching to another view forces the custom columns to be rebuilt even if their count
        /// is unchanged.
        /// </summary>
        public static readonly DependencyProperty CurrentViewProperty = DependencyProperty.Register("CurrentViewID", typeof(Guid), typeof(RSGrid), new PropertyMetadata(null));
        /// <summary>
        /// Changes to this collection reference go through CustomColumnsChanged. That method
        /// decides whether the next GenerateGrid call must rebuild, or it rebuilds at once.
        /// </summary>
        public static readonly DependencyProperty CustomColumnProperty = DependencyProperty.Register("CustomColumns", typeof(ObservableCollection<GridViewDataColumn>), typeof(RSGrid), new PropertyMetadata(CustomColumnsChanged));
        /// <summary>
        /// Exposed for binding. GenerateGrid clears the grid's FilterDescriptors, but unlike the
        /// sort and group collections it does not copy this one back in.
        /// </summary>
        public static readonly DependencyProperty CustomFilterDescriptorProperty = DependencyProperty.Register("CustomFilterDescriptors", typeof(ObservableCollection<ColumnFilterDescriptor>), typeof(RSGrid), new PropertyMetadata(null));
        /// <summary>
        /// GenerateGrid copies these into SortDescriptors after the custom columns are added, so a
        /// descriptor can refer to a column that exists by then.
        /// </summary>
        public static readonly DependencyProperty CustomSortDescriptorProperty = DependencyProperty.Register("CustomSortDescriptors", typeof(ObservableCollection<ColumnSortDescriptor>), typeof(RSGrid), new PropertyMetadata(null));
        public static readonly DependencyProperty CustomGroupDescriptorProperty = DependencyProperty.Register("CustomGroupDescriptors", typeof(ObservableCollection<ColumnGroupDescriptor>), typeof(RSGrid), new PropertyMetadata(null));

        /// <summary>
        /// A XAML template string in which "[PropertyPath]" is replaced by the column's binding
        /// path. When it is empty, SetGenericCellTemplate falls back to the built-in single
        /// reference link template.
        /// </summary>
        public static readonly DependencyProperty CustomSingleReferenceLinkDataTemplateProperty = DependencyProperty.Register("CustomSingleReferenceLinkDataTemplate", typeof(string), typeof(RSGrid), new PropertyMetadata(""));
        /// <summary>
        /// Same placeholder rule as the single reference template, used for columns whose type is a
        /// collection of objects. When it is empty, a wrap panel of links is built instead.
        /// </summary>
        public static readonly DependencyProperty CustomCollectionDataTemplateProperty = DependencyProperty.Register("CustomCollectionDataTemplate", typeof(string), typeof(RSGrid), new PropertyMetadata(""));

        static RSGrid()
        {
            EventManager.RegisterClassHandler(typeof(RSGrid), RSGrid.AutoGenerateColumnEvent, new RoutedEventHandler(AutoGenerateGrid));
        }

        /// <summary>
        /// Adds up, on each DataLoaded, the seconds since start. Because start is set once at
        /// construction, loads at 2 s and at 5 s after creation give a total of 7, not 5.
        /// </summary>
        private double totalTime = 0;
        private DateTime start = DateTime.Now;
        /// <summary>
        /// Set once columns have been built so that later GenerateGrid calls skip the work.
        /// CustomColumnsChanged clears it to force a rebuild.
        /// </summary>
        private bool isGenerated = false;
        /// <summary>
        /// The CurrentViewID that the custom columns were last built for. new Guid() is Guid.Empty,
        /// which is the starting value.
        /// </summary>
        private Guid generatedView = new Guid();
        /// <summary>
        /// The custom column count at the last build. A mismatch triggers a rebuild, and
        /// CustomColumnsChanged sets it to 0 to force one.
        /// </summary>
        private int customColumnCount = 0;
        /// <summary>
        /// Records whether the last build applied generic cell templates. It is cleared together
        /// with isGenerated when the custom columns change in a way that needs regeneration.
        /// </summary>
        private bool genericCellContentGenerated = false;
        private Dictionary<string, GridViewAutoGeneratingColumnEventArgs> doneColumns = new Dictionary<string, GridViewAutoGeneratingColumnEventArgs>();
        /// <summary>
        /// Columns are never auto generated by the base grid at first. GenerateGrid switches that
        /// on only for ExpandoObject rows. Any exception raised during setup is caught and dropped
        /// here.
        /// </summary>
        public RSGrid()
        {
            try
            {
                this.AutoGenerateColumns = false;
                this.CanUserDeleteRows = false;
                this.ValidatesOnDataErrors = GridViewValidationMode.InEditMode;
                this.EnableColumnVirtualization = true;
                this.EnableRowVirtualization = true;
                this.AutoGenerateColumns = false;
                // Loading starts asynchronous, but RSGrid_Loaded switches it to synchronous once
                // the control is loaded.
                this.DataLoadMode = DataLoadMode.Asynchronous;
                this.AllowDrop = false;

                this.Unloaded += RSGrid_Unloaded;
                this.AutoGeneratingColumn += grdGridView_AutoGeneratingColumn;
                this.DataLoading += RSGrid_DataLoading;
                this.DataLoaded += RSGrid_DataLoaded;
                this.LayoutUpdated += RSGrid_LayoutUpdated;
                this.RowDetailsVisibilityMode = GridViewRowDetailsVisibilityMode.Collapsed;

                // Loaded is attached only here and is never detached, which is what lets
                // RSGrid_Loaded restore the other handlers after an unload.
                this.Loaded += RSGrid_Loaded;

                this.FilterOperatorsLoading += OnRadGridViewFilterOperatorsLoading;
                this.CanUserInsertRows = true;

                this.MouseRightButtonDown += RadGridView_MouseRightButtonDown;

                this.AddingNewDataItem += RSGrid_AddingNewDataItem;
                this.RowEditEnded += RSGrid_RowEditEnded;

                // Wraps UpdatePluginCells so a bound button can trigger the highlighting.
                // ShowPluginButton controls whether that button is visible.
                GridPluginView = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                {
                    UpdatePluginCells();
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// GenerateGrid runs before the base handling so that columns exist when rows first arrive.
        /// Its guard makes repeat calls cheap when nothing has changed.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            GenerateGrid();
            base.OnItemsChanged(e);
        }

        /// <summary>
        /// Same reason as OnItemsChanged: collection changes in the bound source can be the first
        /// moment that rows exist to build columns for.
        /// </summary>
        protected override void OnItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            GenerateGrid();
            base.OnItemsCollectionChanged(sender, e);
        }

        /// <summary>
        /// Makes Contains the preselected first operator whenever the column offers it, for example
        /// on text columns. Other columns keep the default the grid chose.
        /// </summary>
        private void OnRadGridViewFilterOperatorsLoading(object sender, FilterOperatorsLoadingEventArgs e)
        {
            if (e.AvailableOperators.Contains(FilterOperator.Contains))
                e.DefaultOperator1 = FilterOperator.Contains;
        }


        /// <summary>
        /// Saves only items still flagged IsNew. Edits to existing items are not saved by this
        /// handler.
        /// </summary>
        private void RSGrid_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            if (e.EditedItem is IRSProxyItem
                && ((IRSProxyItem)e.EditedItem).IsNew)
            {
                ((IRSProxyItem)e.EditedItem).Model.Save((IRSProxyItem)e.EditedItem);
            }
        }



        /// <summary>
        /// Saves a new proxy item as soon as the grid creates it. If it is still IsNew when its row
        /// edit ends, RSGrid_RowEditEnded saves it again.
        /// </summary>
        private void RSGrid_AddingNewDataItem(object sender, GridViewAddingNewEventArgs e)
        {
            if (e.NewObject is IRSProxyItem)
            {
                ((IRSProxyItem)e.NewObject).Model.Save((IRSProxyItem)e.NewObject);
            }
        }

        /// <summary>
        /// Each -= followed by += leaves exactly one subscription, whether or not RSGrid_Unloaded
        /// ran before. Removing a handler that is not attached does nothing, so a first load does
        /// not double them up.
        /// </summary>
        private void RSGrid_Loaded(object sender, RoutedEventArgs e)
        {
            this.IsBusy = false;
            this.DataLoadMode = Telerik.Windows.Controls.GridView.DataLoadMode.Synchronous;

            this.Unloaded -= RSGrid_Unloaded;
            this.Unloaded += RSGrid_Unloaded;
            this.DataLoading -= RSGrid_DataLoading;
            this.DataLoading += RSGrid_DataLoading;
            this.DataLoaded -= RSGrid_DataLoaded;
            this.DataLoaded += RSGrid_DataLoaded;
            this.AutoGeneratingColumn -= grdGridView_AutoGeneratingColumn;
            this.AutoGeneratingColumn += grdGridView_AutoGeneratingColumn;
            this.FilterOperatorsLoading -= OnRadGridViewFilterOperatorsLoading;
            this.FilterOperatorsLoading += OnRadGridViewFilterOperatorsLoading;
            this.MouseRightButtonDown -= RadGridView_MouseRightButtonDown;
            this.MouseRightButtonDown += RadGridView_MouseRightButtonDown;
            this.RowEditEnded -= RSGrid_RowEditEnded;
            this.RowEditEnded += RSGrid_RowEditEnded;
            this.AddingNewDataItem -= RSGrid_AddingNewDataItem;
            this.AddingNewDataItem += RSGrid_AddingNewDataItem;
            this.LayoutUpdated -= RSGrid_LayoutUpdated;
            this.LayoutUpdated += RSGrid_LayoutUpdated;
        }

        private void RSGrid_LayoutUpdated(object sender, EventArgs e)
        {
        }

        #region PluginView
        /// <summary>
        /// Tints the cells named by the entries returned from the first row's Model, matching each
        /// entry's InstanceID against the row item's ID and its PropertyName against the column
        /// UniqueName. Rows that are not realized because of virtualization return null from
        /// GetRowForItem and are skipped.
        /// </summary>
        public void UpdatePluginCells()
        {
            if (Items != null && Items.Count > 0)
            {
                if (Items[0] is IRSProxyItem)
                {
                    var proto = ((IRSProxyItem)Items[0]).Model.GetItems(new Guid("C289405F-CE04-45EF-A488-4AABE7F90A63"), true);
                    // Entries are read through dynamic, so each one must expose InstanceID and
                    // PropertyName at run time. Grouping gives one entry per instance, with all of
                    // its field entries listed under it.
                    var IRSProtoField = proto.GroupBy(f => ((dynamic)f).InstanceID).Select(g => new { InstanceID = ((dynamic)g.FirstOrDefault()).InstanceID, fields = g }).ToList();


                    foreach (var node in Items.OfType<IRSProxyItem>())
                    {
                        var row = this.GetRowForItem(node) as GridViewRow;
                        if (row != null)
                        {
                            // InstanceID is compared with the string form of the row item's ID.
                            // Only the first group that matches is used.
                            var val = IRSProtoField.FirstOrDefault(x => x.InstanceID == node.ID.ToString());
                            if (val != null)
                            {
                                foreach (string item in val.fields.Select(x => ((dynamic)x).PropertyName.ToUpper()))
                                {
                                    // The comparison ignores case by uppercasing both sides, so a
                                    // PropertyName of "name" matches a column with UniqueName
                                    // "Name".
                                    var Cell = row.Cells.OfType<GridViewCell>().Where(c => c.Column.UniqueName.ToUpper() == item).FirstOrDefault();
                                    if (Cell != null)
                                    {
                                        // An alpha of 100 out of 255 gives a light gray at roughly
                                        // 39 % opacity, so the cell text stays readable.
                                        Cell.Background = new SolidColorBrush(Color.FromArgb(100, 200, 200, 200));
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        public Visibility ShowPluginButton
        {
            get
            {
                // Evaluated on every read and never raises a change notification, so a binding
                // picks up a different user only when it re-reads the property.
                return Environment.Current.CurrentUserID == RSInstances.RSSuperAdmin ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public GalaSoft.MvvmLight.Command.RelayCommand GridPluginView { get; set; }


        #endregion PluginView


        /// <summary>
        /// All handlers except Loaded are removed when the control unloads, and Loaded adds them
        /// back when the grid is loaded again.
        /// </summary>
        private void RSGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= RSGrid_Unloaded;
            this.DataLoading -= RSGrid_DataLoading;
            this.DataLoaded -= RSGrid_DataLoaded;
            this.AutoGeneratingColumn -= grdGridView_AutoGeneratingColumn;
            this.FilterOperatorsLoading -= OnRadGridViewFilterOperatorsLoading;
            this.MouseRightButtonDown -= RadGridView_MouseRightButtonDown;
            this.RowEditEnded -= RSGrid_RowEditEnded;
            this.AddingNewDataItem -= RSGrid_AddingNewDataItem;
            this.LayoutUpdated -= RSGrid_LayoutUpdated;
        }

        private void RSGrid_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
        }

        /// <summary>
        /// The handler removes itself while GenerateGrid runs, so a DataLoaded raised by rebuilding
        /// columns and descriptors cannot re-enter it. There is no try/finally, so an exception in
        /// GenerateGrid leaves it detached until RSGrid_Loaded re-adds it.
        /// </summary>
        private void RSGrid_DataLoaded(object sender, EventArgs e)
        {
            this.DataLoaded -= RSGrid_DataLoaded;

            totalTime += (DateTime.Now - start).TotalSeconds;


            GenerateGrid();
            this.DataLoaded += RSGrid_DataLoaded;
        }

        /// <summary>
        /// Works in two phases: the custom column build, then a fallback auto generation. The first
        /// phase runs when rows exist, custom columns are non-empty, and either nothing was built
        /// yet, the view changed, or the count changed. Built with 5 columns for view A, 6 columns
        /// rebuild, while the same 5 for view A skip. Equal counts with different columns rely on
        /// CustomColumnsChanged clearing isGenerated.
        /// </summary>
        private void GenerateGrid()
        {
            if (this.Items.Count > 0
                && ((this.isGenerated == false || this.generatedView != this.CurrentViewID || (CustomColumns != null && CustomColumns.Count != customColumnCount))
                && CustomColumns != null && CustomColumns.Count > 0))
            {

                this.isGenerated = true;
                customColumnCount = CustomColumns.Count;

                generatedView = this.CurrentViewID;
                // Descriptors are cleared before the columns so that none is left pointing at a
                // removed column. Filters set by the user are lost on every rebuild.
                this.SortDescriptors.Clear();
                this.GroupDescriptors.Clear();
                this.FilterDescriptors.Clear();
                this.Columns.Clear();

                if (this.GenerateGenericCellContent == true)
                {
                    // Templates are applied to the column objects themselves, so the columns in
                    // the bound CustomColumns collection are changed as well.
                    foreach (GridViewDataColumn col in this.CustomColumns)
                    {
                        SetGenericCellTemplate(col);
                    }
                    genericCellContentGenerated = true;
                }
                else
                {
                    genericCellContentGenerated = false;
                }

                // Adds the same column instances held in CustomColumns, not copies.
                this.Columns.AddRange(CustomColumns);

                if (this.CustomSortDescriptors != null && this.CustomSortDescriptors.Count > 0)
                {
                    // ToList takes a snapshot, so the loop does not enumerate the bound collection
                    // while the grid reacts to each Add.
                    this.CustomSortDescriptors.ToList().ForEach(x => this.SortDescriptors.Add(x));
                }

                if (this.CustomGroupDescriptors != null && this.CustomGroupDescriptors.Count > 0)
                {
                    this.CustomGroupDescriptors.ToList().ForEach(x => this.GroupDescriptors.Add(x));
                }

                generatedView = this.CurrentViewID;
                this.isGenerated = true;
            }

            // The fallback runs only when nothing has been built and the grid has no columns.
            // Because the first phase sets isGenerated, the two phases never both build in one
            // call.
            if (!(this.isGenerated)
               && this.Items.Count > 0
               && this.Columns.Count == 0)
            {
                if (this.Items[0] is ExpandoObject)
                {
                    // Once switched on here, AutoGenerateColumns stays true. UpdateLayout makes
                    // the base grid generate columns before the Columns.Count check below.
                    if (this.AutoGenerateColumns == false)
                    {
                        this.AutoGenerateColumns = true;
                        this.UpdateLayout();
                    }
                }
                else
                {
                    // Handled by the AutoGenerateGrid class handler, which adds columns to this
                    // grid synchronously during RaiseEvent.
                    var args = new AutoGenerateColumnArgs(AutoGenerateColumnEvent, this);
                    this.RaiseEvent(args);
                }

                // isGenerated is set only if columns actually appeared, so a call with rows that
                // produce no columns is retried on the next trigger.
                if (this.Columns.Count > 0)
                {
                    this.isGenerated = true;
                }
            }
        }

        public bool GenerateGenericCellContent
        {
            get { return (bool)this.GetValue(GenerateGenericCellContentProperty); }
            set { this.SetValue(GenerateGenericCellContentProperty, value); }
        }

        public RadDataPager PageControl
        {
            get { return (RadDataPager)this.GetValue(PageControlProperty); }
            set { this.SetValue(PageControlProperty, value); }
        }

        public Guid CurrentViewID
        {
            get { return (Guid)this.GetValue(CurrentViewProperty); }
            set { this.SetValue(CurrentViewProperty, value); }
        }

        public ObservableCollection<GridViewDataColumn> CustomColumns
        {
            get { return (ObservableCollection<GridViewDataColumn>)this.GetValue(CustomColumnProperty); }
            set { this.SetValue(CustomColumnProperty, value); }
        }

        /// <summary>
        /// When both the old and new collections exist with equal counts, columns are compared by
        /// index. Any difference in binding path, header text, filter, sort or group member path,
        /// or IsReadOnly clears the build flags, and the rebuild waits for the next GenerateGrid
        /// trigger. Otherwise, if the old collection had columns, the count is reset and
        /// GenerateGrid runs at once. A first assignment, where the old value is null, does
        /// neither. GenerateGrid's count check covers that case once rows arrive.
        /// </summary>
        private static void CustomColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as RSGrid;
            var newColumns = e.NewValue as ObservableCollection<GridViewDataColumn>;
            var oldColumns = e.OldValue as ObservableCollection<GridViewDataColumn>;

            if (grid != null
                && newColumns != null
                && oldColumns != null
                && newColumns.Count == oldColumns.Count)
            {
                //Custom column arrangement may alter properties of a column that need re-generation
                //compare each custom column for any properties that should require re-generation

                bool requireIsGeneratedResetFlag = false;
                try
                {

                    for (int i = 0; i < newColumns.Count; i++)
                    {
                        var newColumn = newColumns[i];
                        var oldColumn = oldColumns[i];

                        // Compared by position, so swapping two columns that bind to different
                        // paths counts as a change.
                        if (newColumn.DataMemberBinding?.Path?.Path != oldColumn.DataMemberBinding?.Path?.Path)
                        {
                            //data source changed = requires generation
                            requireIsGeneratedResetFlag = true;
                            break;
                        }
                        else if ((newColumn.Header?.ToString() != oldColumn.Header?.ToString())
                            || (newColumn.FilterMemberPath != oldColumn.FilterMemberPath)
                            || (newColumn.SortMemberPath != oldColumn.SortMemberPath)
                            || (newColumn.GroupMemberPath != oldColumn.GroupMemberPath)
                            || (newColumn.IsReadOnly != oldColumn.IsReadOnly))
                        {
                            //display stayed the same but underlying properties will affect generated template
                            requireIsGeneratedResetFlag = true;
                            break;
                        }
                    }
                    if (requireIsGeneratedResetFlag)
                    {
                        // Clearing all three flags makes GenerateGrid's first condition true on
                        // its next call, even though the count is the same.
                        grid.customColumnCount = 0;
                        grid.genericCellContentGenerated = false;
                        grid.isGenerated = false;
                    }
                }
                catch (Exception ex)
                {
                    // A failed comparison is logged and not rethrown, and the flags keep their
                    // previous values, so no rebuild is forced.
                    Environment.Current.Log.Error("Notify product developers: Comparison between two sets of custom columns failed", ex, "CustomColumnsChanged");
                }
            }
            else
            {
                // Example: an old collection of 4 and a new one of 5 land here. The count is reset
                // to 0 and GenerateGrid rebuilds if rows exist. A new value of null or an empty
                // collection makes GenerateGrid skip the custom phase.
                if (grid != null && oldColumns != null && oldColumns.Count > 0)
                {
                    grid.customColumnCount = 0;
                    grid.GenerateGrid();
                }
            }
        }

        public ObservableCollection<ColumnFilterDescriptor> CustomFilterDescriptors
        {
            get
            {
                return (ObservableCollection<ColumnFilterDescriptor>)this.GetValue(CustomFilterDescriptorProperty);
            }
            set
            {
                this.SetValue(CustomFilterDescriptorProperty, value);
            }
        }

        public ObservableCollection<ColumnSortDescriptor> CustomSortDescriptors
        {
            get { return (ObservableCollection<ColumnSortDescriptor>)this.GetValue(CustomSortDescriptorProperty); }
            set { this.SetValue(CustomSortDescriptorProperty, value); }
        }

        public ObservableCollection<ColumnGroupDescriptor> CustomGroupDescriptors
        {
            get { return (ObservableCollection<ColumnGroupDescriptor>)this.GetValue(CustomGroupDescriptorProperty); }
            set { this.SetValue(CustomGroupDescriptorProperty, value); }
        }

        private void grdGridView_AutoGeneratingColumn(object sender, GridViewAutoGeneratingColumnEventArgs e)
        {
        }


        /// <summary>
        /// Captures every column filter descriptor as a plain FilterSetting and skips descriptors
        /// of other kinds. A field filter is copied only if it is active, so an inactive Filter1 or
        /// Filter2 stays null. The logical operator is always copied. The result is meant for
        /// SetColumnFilters or FilterSettingPackage.
        /// </summary>
        public IEnumerable<FilterSetting> GenerateColumnFilters()
        {
            IList<FilterSetting> settings = new List<FilterSetting>();

            foreach (IFilterDescriptor filterDescriptor in this.FilterDescriptors)
            {
                var filterD = filterDescriptor as IColumnFilterDescriptor;
                if (filterD != null)
                {
                    var setting = new FilterSetting();
                    setting.ColumnUniqueName = filterD.Column.UniqueName;
                    setting.SelectedDistinctValues.AddRange(filterD.DistinctFilter.DistinctValues);

                    if (filterD.FieldFilter.Filter1.IsActive)
                    {
                        setting.Filter1 = new FilterDescriptorProxy();
                        setting.Filter1.Operator = filterD.FieldFilter.Filter1.Operator;
                        setting.Filter1.Value = filterD.FieldFilter.Filter1.Value;
                        setting.Filter1.IsCaseSensitive = filterD.FieldFilter.Filter1.IsCaseSensitive;
                    }
                    setting.FieldFilterLogicalOperator = filterD.FieldFilter.LogicalOperator;

                    if (filterD.FieldFilter.Filter2.IsActive)
                    {
                        setting.Filter2 = new FilterDescriptorProxy();
                        setting.Filter2.Operator = filterD.FieldFilter.Filter2.Operator;
                        setting.Filter2.Value = filterD.FieldFilter.Filter2.Value;
                        setting.Filter2.IsCaseSensitive = filterD.FieldFilter.Filter2.IsCaseSensitive;
                    }

                    settings.Add(setting);
                }
            }
            return settings;
        }

        /// <summary>
        /// Reapplies settings made by GenerateColumnFilters, looking columns up by UniqueName.
        /// Notifications are suspended so the grid refilters once, on Resume, instead of after each
        /// change.
        /// </summary>
        public void SetColumnFilters(IEnumerable<FilterSetting> savedSettings)
        {
            this.FilterDescriptors.SuspendNotifications();

            foreach (var filt in savedSettings)
            {
                var column = this.Columns[filt.ColumnUniqueName];
                var filterD = column.ColumnFilterDescriptor;

                //Distinct Filters
                foreach (var value in filt.SelectedDistinctValues)
                {
                    // Adds to whatever distinct values the descriptor already holds. Nothing here
                    // clears it first, so applying the same settings twice repeats the same
                    // values.
                    filterD.DistinctFilter.AddDistinctValue(value);
                }

                //Field Filters
                if (filt.Filter1 != null)
                {
                    // A null Filter1 leaves the existing first field filter untouched rather than
                    // clearing it. The same rule applies to Filter2.
                    filterD.FieldFilter.Filter1.Operator = filt.Filter1.Operator;
                    filterD.FieldFilter.Filter1.Value = filt.Filter1.Value;
                    filterD.FieldFilter.Filter1.IsCaseSensitive = filt.Filter1.IsCaseSensitive;
                }
                filterD.FieldFilter.LogicalOperator = filt.FieldFilterLogicalOperator;
                if (filt.Filter2 != null)
                {
                    filterD.FieldFilter.Filter2.Operator = filt.Filter2.Operator;
                    filterD.FieldFilter.Filter2.Value = filt.Filter2.Value;
                    filterD.FieldFilter.Filter2.IsCaseSensitive = filt.Filter2.IsCaseSensitive;
                }
            }

            this.FilterDescriptors.ResumeNotifications();
        }

        //Setup ContextMenu
        private void RadGridView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selects the row item under the pointer before the context menu opens, so menu
            // commands act on the clicked row. A data context that is not a proxy item sets
            // SelectedItem to null.
            this.SelectedItem = (e.OriginalSource as FrameworkElement).DataContext as IRSProxyItem;
        }

        //Auto Generate Columns
        private static void AutoGenerateGrid(object sender, RoutedEventArgs args)
        {
            // The container is taken before the try so that the catch can resolve the logger from
            // it.
            IEnvironment env = Environment.Current;
            IUnityContainer container = env.Container;

            try
            {
                var e = args;
                var currentItem = new object();

                var grd = sender as RadGridView;

                // Columns are shaped by the current item, or by the first row when there is no
                // current item. Only that one item's type and metadata are looked at.
                currentItem = grd.Items.CurrentItem;

                if (currentItem == null && grd.Items.Count > 0)
                {
                    currentItem = grd.Items[0];
                }

                if (currentItem != null && currentItem is IRSProxyItem && ((IRSProxyItem)currentItem).MetaEntity != null && ((IRSProxyItem)currentItem).MetaEntity.Columns != null && ((IRSProxyItem)currentItem).MetaEntity.Columns.Count > 0)
                {
                    // Keeps meta fields marked for auto generation that are either single-valued
                    // or edited through a "ManyReferenceComboBox" editor. They are then ordered by
                    // Order, which also decides which column gets the default sort.
                    var columns = ((IRSProxyItem)currentItem).MetaEntity.Columns.Values.Where(x => (x.AutoGenerateField == true && ((x.ManyReference == false) || (x.GuiEditor != null && x.GuiEditor.Contains("ManyReferenceComboBox"))))).ToList();
                    PropertyInfo[] _propertyInfos = currentItem.GetType().GetProperties();

                    bool IsFirstSortingAssigned = false;

                    foreach (var column in columns.OrderBy(x => x.Order))
                    {
                        var col = new GridViewDataColumn();

                        // The caption, with illegal characters removed, must name a public
                        // property of the item. If it does not, FirstOrDefault returns null, the
                        // PropertyType read throws, and the outer catch logs a warning with the
                        // remaining columns left ungenerated.
                        string dataProperty = column.Caption.RemoveIllegalChars();
                        
                        var dataType = _propertyInfos.FirstOrDefault(x => x.Name == dataProperty).PropertyType;

                        GenerateGridColumn(currentItem, grd, column, col, dataProperty, dataType, isIRSProxyItem: true, fieldDefinition: column);

                        // Only the first column, in Order, whose property carries
                        // IsCaptionAttribute gets a sort descriptor. The inner catch keeps a sort
                        // failure from stopping column generation.
                        if (!IsFirstSortingAssigned)
                        {
                            try
                            {
                                if (currentItem != null)
                                {
                                    var x = currentItem.GetType();
                                    var caption = x.GetProperty(dataProperty);
                                    if (caption != null)
                                    {
                                        var test = caption.GetCustomAttributes(typeof(IsCaptionAttribute), true);
                                        if (test.Length > 0)
                                        {
                                            col.SortingState = SortingState.None;
                                            var parentWindow = (sender as RSGrid);
                                            var descriptor = new SortDescriptor();
                                            // The sort member follows the property type. A caption
                                            // property "Name" of type RSLocalizedString sorts on
                                            // "Name.LocalizedValue", a proxy reference sorts on
                                            // its ".Caption", and any other type sorts on the
                                            // property itself.
                                            if (dataType == typeof(RSLocalizedString))
                                            {
                                                descriptor.Member = dataProperty + ".LocalizedValue";
                                            }
                                            else if (typeof(IRSProxyItem).IsAssignableFrom(dataType))
                                            {
                                                descriptor.Member = dataProperty + ".Caption";
                                            }
                                            else
                                            {
                                                descriptor.Member = dataProperty;
                                            }
                                            // sender is always an RSGrid here, because the handler
                                            // is registered only for that class.
                                            parentWindow.SortDescriptors.Add(descriptor);

                                            IsFirstSortingAssigned = true;
                                        }
                                    }

                                }
                            }
                            catch { }
                        }
                    }
                }
                else
                {
                    
                    if (currentItem != null)
                    {
                        var currentProperties = currentItem.GetType().GetProperties();
                        // Types with no public properties are read through their public fields
                        // instead. Both branches order members by name.
                        if(currentProperties.Count() == 0)
                        {
                            var fields = currentItem.GetType().GetFields();
                            foreach (var field in fields.OrderBy(x => x.Name))
                            {
                                var _fieldAttribute = field.GetCustomAttributes(typeof(DisplayAttribute), true).FirstOrDefault();

                                // A member is included when it has no DisplayAttribute or when the
                                // attribute's AutoGenerateField is unset or true. [Display(Name =
                                // "X")] is kept, because GetAutoGenerateField returns null, which
                                // counts as true, while [Display(AutoGenerateField = false)] is
                                // skipped.
                                if (_fieldAttribute == null
                                    || (_fieldAttribute is DisplayAttribute && (((DisplayAttribute)_fieldAttribute).GetAutoGenerateField() ?? true)))
                                {
                                    var col = new GridViewDataColumn();

                                    var dataProperty = field.Name;
                                    var dataType = field.FieldType;

                                    GenerateGridColumn(currentItem, grd, null, col, dataProperty, dataType, isIRSProxyItem: false, fieldDefinition: null);
                                }
                            }
                        }
                        else
                        {
                            foreach (var pInfo in currentProperties.OrderBy(x => x.Name))
                            {
                                var _fieldAttribute = pInfo.GetCustomAttributes(typeof(DisplayAttribute), true).FirstOrDefault();

                                if (_fieldAttribute == null
                                    || (_fieldAttribute is DisplayAttribute && (((DisplayAttribute)_fieldAttribute).GetAutoGenerateField() ?? true)))
                                {
                                    var col = new GridViewDataColumn();

                                    var dataProperty = pInfo.Name;
                                    var dataType = pInfo.PropertyType;

                                    GenerateGridColumn(currentItem, grd, null, col, dataProperty, dataType, isIRSProxyItem: false, fieldDefinition: null);
                                }
                            }
                        }
                       
                    }
                }
            }
            catch (Exception exx)
            {
                // The logger is resolved only on failure. The exception text is logged as a
                // warning and not rethrown, so the grid is left with whatever columns were added
                // before the failure.
                var log = container.Resolve<ILog>();
                log.Warning(exx.ToString(), "AutoGenerateGrid");

            }
        }

        public string CustomSingleReferenceLinkDataTemplate
        {
            get { return (string)this.GetValue(CustomSingleReferenceLinkDataTemplateProperty); }
            set { this.SetValue(CustomSingleReferenceLinkDataTemplateProperty, value); }
        }
        public string CustomCollectionDataTemplate
        {
            get { return (string)this.GetValue(CustomCollectionDataTemplateProperty); }
            set { this.SetValue(CustomCollectionDataTemplateProperty, value); }
        }

        /// <summary>
        /// Does nothing unless the column has both a DataType and a binding path. Two independent
        /// choices follow: a display template for references or collections, then an editor or
        /// special template chosen by type. List&lt;Customer&gt; matches the collection branch,
        /// while List&lt;int&gt; and string do not, because IEnumerable&lt;object&gt; covariance
        /// does not cover value-type elements.
        /// </summary>
        public void SetGenericCellTemplate(GridViewDataColumn col)
        {
            if (col.DataType != null
                && col.DataMemberBinding?.Path?.Path != null)
            {
                var dataProperty = col.DataMemberBinding.Path.Path;

                if (typeof(IRSProxyItem).IsAssignableFrom(col.DataType))
                {
                    //single reference link

                    if (String.IsNullOrEmpty(CustomSingleReferenceLinkDataTemplate))
                        col.CellTemplate = XamlService.CreateSingleReferenceLink(dataProperty, dataProperty, true, true);
                    else
                        col.CellTemplate = XamlService.CreateDataTemplate(CustomSingleReferenceLinkDataTemplate.Replace("[PropertyPath]", dataProperty), "");

                }
                else if (typeof(IEnumerable<object>).IsAssignableFrom(col.DataType))
                {
                    //collection of references link

                    try
                    {
                        if (String.IsNullOrEmpty(CustomCollectionDataTemplate))
                        {
                            StringBuilder sb = new StringBuilder();

                            // The binding path is inserted into the markup as it is. Each element
                            // of the collection is shown as a link to its Caption, with browsing
                            // and creating new items turned off.
                            sb.Append("<ItemsControl ItemsSource='{Binding " + dataProperty + "}' MaxWidth='400' Margin='0,0,5,0'>");
                            sb.Append(@"<ItemsControl.ItemsPanel>
                            <ItemsPanelTemplate>
                                <WrapPanel />
                            </ItemsPanelTemplate>
                        </ItemsControl.ItemsPanel>");
                            sb.Append("<ItemsControl.ItemTemplate>");
                            sb.Append("<DataTemplate>");
                            sb.Append("<gs:RSLink ");
                            sb.Append("ReferenceItem='{Binding}' PropertyName='Caption' DisableBrowse='true' DisableCreateNew='true'");
                            sb.Append(" />");
                            sb.Append("</DataTemplate>");
                            sb.Append("</ItemsControl.ItemTemplate>");
                            sb.Append("</ItemsControl>");
                            col.CellTemplate = XamlService.CreateDataTemplate(sb.ToString(), "");
                        }
                        else
                            col.CellTemplate = XamlService.CreateDataTemplate(CustomCollectionDataTemplate.Replace("[PropertyPath]", dataProperty), "");

                    }
                    catch(Exception exFailedReferenceTemplateCreation)
                    {
                        // The Log and Environment are read with ?., so logging this failure cannot
                        // throw a second exception. The column keeps its previous CellTemplate.
                        Framework.UI.Model.Environment.Current?.Log?.Error("Failed setting cell template", exFailedReferenceTemplateCreation, "RSGrid::SetGenericCellTemplate");
                    }
                }

                // The date picker editor is set only for editable columns. Read-only date columns
                // keep the grid's default editor.
                if ((col.DataType == typeof(DateTime?) || col.DataType == typeof(DateTime))
                    && !col.IsReadOnly)
                {
                    //datetime picker

                    col.CellEditTemplate = XamlService.CreateDateTimePicker(dataProperty, col.IsReadOnly);
                }
                else if (col.DataType == typeof(RSHTMLString))
                {
                    //html document button // for now, show as readonly
                    col.IsReadOnly = true;
                    // Document-like string types are forced read-only and shown as a link. This
                    // overrides any IsReadOnly value the column had.
                    col.CellTemplate = XamlService.CreateHTMLDocumentLink(dataProperty);
                }
                else if (col.DataType == typeof(RSXAMLString))
                {
                    //xaml document button // for now, show as readonly
                    col.IsReadOnly = true;
                    col.CellTemplate = XamlService.CreateXamlDocumentLink(dataProperty);
                }
                else if(col.DataType == typeof(RSPathString))
                {
                    //file path document button
                    col.IsReadOnly = true;
                    col.CellTemplate = XamlService.CreatePathLink(dataProperty);
                }
                else if (col.DataType == typeof(RSWorkflowXmlString))
                {
                    //workflow document button
                    col.IsReadOnly = true;
                    col.CellTemplate = XamlService.CreateWorkflowLink(dataProperty);
                }
                else if (col.DataType == typeof(RSPythonString))
                {
                    //python document button
                    col.IsReadOnly = true;
                    col.CellTemplate = XamlService.CreatePythonScriptLink(dataProperty);
                }
                else if (col.DataType == typeof(System.Windows.Media.Color))
                {
                    //color picker
                    col.CellTemplate = XamlService.CreateColorPicker(dataProperty, col.IsReadOnly);
                }
                else if (col.DataType == typeof(RSHtmlWebLinkString))
                {
                    col.IsReadOnly = true;
                    col.CellTemplate = XamlService.CreateHtmlWebLink(dataProperty);
                    // The same link serves for display and edit, so entering edit mode shows no
                    // different control.
                    col.CellEditTemplate = XamlService.CreateHtmlWebLink(dataProperty); 
                }
                else if (col.DataType == typeof(bool?) || col.DataType == typeof(bool))
                {
                    // Passes whether the bool is nullable so the checkbox editor can also accept
                    // null for bool? columns.
                    bool isNullable = col.DataType == typeof(bool?);

                    col.CellEditTemplate = XamlService.CreateCheckbox(dataProperty, col.IsReadOnly, isNullable);
                }

            }
        }

        /// <summary>
        /// The header is the property name, or, for proxy items, a localized field caption looked
        /// up by meta field and entity type. UniqueName is always the raw property name, which
        /// SetColumnFilters and UpdatePluginCells rely on for matching. The remaining setup is
        /// delegated to GridHelper.ConfigureColumn before the column is added last.
        /// </summary>
        public static void GenerateGridColumn(object currentItem, RadGridView grd, RSMetaField column, GridViewDataColumn col, string dataProperty, Type dataType, bool isIRSProxyItem, RSMetaField fieldDefinition)
        {
            IEnvironment env = Environment.Current;
            IUnityContainer container = env.Container;

            var colHeader = dataProperty;

            if (isIRSProxyItem)
            {
                // Resolved only in the proxy item path. There, column is the non-null meta field,
                // and the other path passes null.
                var localizationService = container.Resolve<ILocalizationService>();

                colHeader = localizationService.GetFieldTranslation(column, ((IRSProxyItem)currentItem).EntityTypeID);
            }

            col.Header = colHeader;
            col.UniqueName = dataProperty;

            GridHelper.ConfigureColumn(env, container.Resolve<ILog>(), col, dataProperty, colHeader, dataType, fieldDefinition);

            grd.Columns.Add(col);
        }

        /// <summary>
        /// A plain copy of one field filter, so a filter can be stored and serialized without grid
        /// objects.
        /// </summary>
        public class FilterDescriptorProxy
        {
            public FilterOperator Operator { get; set; }
            public object Value { get; set; }
            public bool IsCaseSensitive { get; set; }
        }

        /// <summary>
        /// Has no data contract attributes, so DataContractSerializer writes its public read/write
        /// properties and public fields. The distinct value list is initialized so
        /// GenerateColumnFilters can AddRange into it directly.
        /// </summary>
        public class FilterSetting
        {
            public string ColumnUniqueName { get; set; }
            public FilterDescriptorProxy Filter1 { get; set; }
            public FilterCompositionLogicalOperator FieldFilterLogicalOperator { get; set; }
            public FilterDescriptorProxy Filter2 { get; set; }

            public List<object> SelectedDistinctValues = new List<object>();
        }

        /// <summary>
        /// Wraps a list of settings so it can be turned into a single string and back. Serialize
        /// and Deserialize use the same serializer type so the two round-trip.
        /// </summary>
        public class FilterSettingPackage
        {
            public List<FilterSetting> SettingsList { get; set; }

            public static string Serialize(FilterSettingPackage obj)
            {
                if (obj == null)
                    throw new ArgumentNullException("obj");

                var serializer = new DataContractSerializer(typeof(FilterSettingPackage));
                using (var stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, obj);
                    // GetBuffer returns the whole internal buffer, which can be longer than the
                    // data written. Limiting the decode to Position bytes matters: 300 bytes
                    // written into a 512-byte buffer decode as 300.
                    return Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Position);
                }
            }

            public static FilterSettingPackage Deserialize(string serialized)
            {
                if (serialized == null)
                    throw new ArgumentNullException("serialized");

                var serializer = new DataContractSerializer(typeof(FilterSettingPackage));
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(serialized)))
                {
                    // Reads the UTF-8 bytes of the string with the same serializer type that
                    // Serialize uses. A root that is not a FilterSettingPackage comes back as null
                    // through the as cast.
                    return serializer.ReadObject(stream) as FilterSettingPackage;
                }
            }
        }
    }
}
