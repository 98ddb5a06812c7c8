/*
 * Builds the WPF visual tree for one node of a report layout and holds the editing commands that
 * reshape that tree. A node is one of three things: a grid of child nodes (Cells, a list of rows
 * of GridLayoutViewModel), a single cell holding a filter view (CellContent), or a tab container
 * (Tabs). BuiltCellContent renders whichever applies into _builtHolder and recurses into the
 * children. Child commands such as move, insert and remove go through the child's Parent to
 * methods like MoveThis and RemoveThisRow. Those methods change Cells, call UpdateCellPositions so
 * each _gridPosition matches its list indexes again, and then call RefreshLayout.
 * GetPrintableOjects walks the same tree to collect printable sheets from the holders built
 * earlier.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.JaldaVia.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout
{
    #region Grid Layout ViewModel

    public partial class GridLayoutViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase, ILayout, IPrintObjectContentProvider
    {
        /// <summary>
        /// Each read rebuilds the tree and replaces _builtHolder, so the getter has side effects:
        /// it clears _cellBackgrounds, detaches handlers and moves child views into the new holder.
        /// A grid is built when Cells is set. Otherwise, outside editor view, it builds a bordered
        /// filter view or a tab control. Finally, outside editor view, the result may be wrapped in
        /// a ScrollViewer.
        /// </summary>
        public Grid BuiltCellContent
        {
            get
            {
                if (Cells != null)
                {
                    // Background adorners are created again below, and CellBackgroundVisibility
                    // only toggles the elements held in this list.
                    _cellBackgrounds.Clear();

                    if (_builtHolder != null)
                    {
                        // Handlers are detached and children cleared so the old holder stops
                        // calling holder_LayoutUpdated and releases child views that are about to
                        // be added to the new holder.
                        RemoveEventHandlers();
                        _builtHolder.Children.Clear();
                    }

                    var newHolder = new Grid();
                    newHolder.Background = new SolidColorBrush(Colors.Transparent);

                    // Grid lines show the cell boundaries while the layout is being edited.
                    if (_useEditorView)
                    {

                        newHolder.ShowGridLines = true;
                    }

                    int columnCount = 0;
                    int rowCount = 0;

                    foreach (var row in Cells)
                    {
                        GridLength newHeight;

                        // A row's height comes only from its first cell, with absolute taking
                        // precedence over auto and auto over stretch. For example,
                        // AbsoluteHeightValue 120 gives a 120-pixel row, while two stretch rows
                        // with values 1 and 2 share the remaining height 1:2.
                        if (row[0].AbsoluteHeight)
                        {
                            newHeight = new GridLength(row[0].AbsoluteHeightValue, GridUnitType.Pixel);
                        }
                        else if (row[0].AutoHeight)
                        {
                            newHeight = new GridLength(1, GridUnitType.Auto);
                        }
                        else
                        {
                            newHeight = new GridLength(row[0].StretchHeightValue, GridUnitType.Star);
                        }

                        newHolder.RowDefinitions.Add(new RowDefinition { Height = newHeight });
                    }

                    // Column widths come only from the cells of the first row, using the same
                    // precedence of absolute, then auto, then star weight.
                    foreach (var cell in Cells[0])
                    {
                        GridLength newWidth;

                        if (cell.AbsoluteWidth)
                        {
                            newWidth = new GridLength(cell.AbsoluteWidthValue, GridUnitType.Pixel);
                        }
                        else if (cell.AutoWidth)
                        {
                            newWidth = new GridLength(1, GridUnitType.Auto);
                        }
                        else
                        {
                            newWidth = new GridLength(cell.StretchWidthValue, GridUnitType.Star);
                        }

                        newHolder.ColumnDefinitions.Add(new ColumnDefinition { Width = newWidth });
                    }

                    FrameworkElement newBackgroundAdorner = null;

                    // The background is built from BackgroundXAML and spans every row and column.
                    // It is added before the cells, so it draws beneath them. Any exception from
                    // building it is swallowed, and the grid is then left without a background.
                    if (ShowBackground)
                    {
                        try
                        {
                            newBackgroundAdorner = XamlService.CreateUserControl(BackgroundXAML.Value, true);
                            _cellBackgrounds.Add(newBackgroundAdorner);
                            newHolder.Children.Add(newBackgroundAdorner);
                            Grid.SetColumnSpan(newBackgroundAdorner, newHolder.ColumnDefinitions.Count);
                            Grid.SetRowSpan(newBackgroundAdorner, newHolder.RowDefinitions.Count);
                        }
                        catch
                        {
                        }
                    }

                    foreach (var row in Cells)
                    {
                        columnCount = 0;
                        foreach (var cell in row)
                        {
                            // The top-right cell (last column of row 0), unless it is a single
                            // cell, gets a top offset of this node's offset plus 20; every other
                            // cell gets 0. For example, a parent Top of 10 gives that cell a Top
                            // of 30.
                            if (columnCount == row.Count - 1 && rowCount == 0 && !cell.IsSingleCell)
                            {
                                cell._gridControlOffsetThickness.Top = this.GridControlOffsetThickness.Top + 20;
                            }
                            else
                            {
                                cell._gridControlOffsetThickness.Top = 0;
                            }

                            NotifyPropertyChangedGUI(() => this.GridControlOffsetThickness);

                            // In editor view the child's EditorView is placed. Otherwise the
                            // child's BuiltCellContent is placed, which rebuilds the child's own
                            // subtree recursively.
                            var cellContent = _useEditorView ? (FrameworkElement)cell.EditorView : cell.BuiltCellContent;

                            if (cellContent != null)
                            {
                                var newContent = cellContent;
                                // columnCount and rowCount track the list indexes, so a cell's
                                // grid row and column equal its position in Cells.
                                newHolder.Children.Add(TryRemoveParent(newContent));
                                Grid.SetRow(newContent, rowCount);
                                Grid.SetColumn(newContent, columnCount);
                                newContent.UpdateLayout();
                            }

                            columnCount++;
                        }
                        rowCount++;
                    }

                    // The freshly built grid replaces the old holder, which is no longer
                    // referenced here.
                    _builtHolder = newHolder;
                }
                else if (!_useEditorView)
                {
                    // This is the single-cell branch. Unlike the grid branch, it reuses the
                    // existing holder and only clears its children.
                    if (CellContent != null)
                    {
                        if (_builtHolder != null)
                        {
                            _builtHolder.Children.Clear();
                        }
                        else
                        {
                            _builtHolder = new Grid();
                        }

                        // The minimum size is set on the filter view itself, so that view never
                        // shrinks below MinimumWidthValue by MinimumHeightValue.
                        var c = (CellContent.View as FrameworkElement);
                        c.MinWidth = MinimumWidthValue;
                        c.MinHeight = MinimumHeightValue;

                        // The Border applies the filter's own padding, border, background and
                        // corner radius, and uses this node's CellPadding as the outer margin.
                        var newBorder = new Border();
                        newBorder.Child = TryRemoveParent(CellContent.View as FrameworkElement);
                        newBorder.Padding = CellContent.Padding;
                        newBorder.Margin = CellPadding;
                        newBorder.BorderBrush = new SolidColorBrush(CellContent.BorderColor);
                        newBorder.BorderThickness = CellContent.BorderThickness;
                        newBorder.Background = new SolidColorBrush(CellContent.BackgroundColor);
                        newBorder.CornerRadius = CellContent.CornerRadius;

                        _builtHolder.Children.Add(newBorder);

                        // The handler follows later size changes, and calling it once now with
                        // null arguments runs it for the current size.
                        _builtHolder.SizeChanged += holder_LayoutUpdated;
                        holder_LayoutUpdated(null, null);
                    }
                    else if (HasTabs)
                    {
                        if (_builtHolder != null)
                        {
                            _builtHolder.Children.Clear();
                        }
                        else
                        {
                            _builtHolder = new Grid();
                        }

                        // Each tab becomes a RadTabItem headed by its TabName's DisplayText. Its
                        // content is the tab node's freshly built tree.
                        var tabControl = new RadTabControl();

                        foreach (var tab in Tabs)
                        {
                            var newCell = tab.BuiltCellContent;
                            tabControl.Items.Add(
                                new RadTabItem { Header = tab.TabName.DisplayText, Content = newCell });
                        }

                        tabControl.Margin = CellPadding;

                        _builtHolder.Children.Add(tabControl);

                        // The tab branch calls the handler once but does not subscribe it to
                        // SizeChanged.
                        holder_LayoutUpdated(null, null);
                    }
                }

                if (!_useEditorView)
                {
                    if (!_useEditorView)
                    {
                        // The built holder becomes the content of a new ScrollViewer, which is
                        // placed in a fresh outer grid. That outer grid becomes _builtHolder, so
                        // the returned grid is not the one that directly holds the content.
                        if (HorizontalScroll || VerticalScroll)
                        {
                            var scrollViewer = new ScrollViewer();

                            scrollViewer.BorderThickness = new Thickness(0);
                            scrollViewer.Padding = new Thickness(0);
                            scrollViewer.Margin = new Thickness(0);
                            
                            StyleManager.SetTheme(scrollViewer, new Office_BlueTheme());

                            scrollViewer.Background = new SolidColorBrush(Colors.Transparent);

                            if (HorizontalScroll)
                            {
                                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                            }
                            else
                            {
                                scrollViewer.HorizontalAlignment = HorizontalAlignment.Stretch;
                                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                            }

                            if (VerticalScroll)
                            {
                                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                            }
                            else
                            {
                                scrollViewer.VerticalAlignment = VerticalAlignment.Stretch;
                                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                            }

                            // This overrides the Hidden set above. Disabled measures the content
                            // at the viewer's width, whereas Hidden would let it grow wider
                            // without a bar. Vertically, Hidden still lets content grow taller
                            // than the viewer.
                            if (!HorizontalScroll)
                            {
                                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                            }
                            scrollViewer.Content = _builtHolder;

                            _builtHolder = new Grid();

                            _builtHolder.Children.Add(scrollViewer);

                            // Only the outer grid is subscribed here. An inner holder from the
                            // filter branch is already subscribed, and RemoveEventHandlers
                            // detaches both. The minimum size on the inner content makes the
                            // viewer scroll. For example, MinimumWidthValue 400 in a 300-wide
                            // viewer shows a horizontal bar when HorizontalScroll is on.
                            _builtHolder.SizeChanged += holder_LayoutUpdated;
                            (scrollViewer.Content as FrameworkElement).MinWidth = MinimumWidthValue;
                            (scrollViewer.Content as FrameworkElement).MinHeight = MinimumHeightValue;
                        }
                    }
                }

                // In editor view with no Cells, nothing is built and the previous holder, possibly
                // null, is returned.
                return _builtHolder;
            }
        }

        private int _currentTabIndex;

        public int CurrentTabIndex
        {
            get
            {
                return _currentTabIndex;
            }
            set
            {
                // Negative values and the current value are ignored. Any other value raises change
                // notifications, shows only the tab at that position and hides the rest. For
                // example, 2 with four tabs shows the third tab.
                if (_currentTabIndex != value && value >= 0)
                {
                    _currentTabIndex = value;
                    NotifyPropertyChangedGUI(() => this.CurrentTab);
                    NotifyPropertyChangedGUI(() => this.CurrentTabIndex);

                    int curTab = 0;

                    foreach (var tab in Tabs)
                    {
                        if (curTab != value)
                        {
                            tab.SetVisibilityContent(false);
                        }
                        else
                        {
                            tab.SetVisibilityContent(true);
                        }
                        curTab++;
                    }
                    RefreshLayout();
                }
            }
        }

        /// <summary>
        /// When an editor is passed, the node runs in editor view and gets a new LayoutGuid, the
        /// filter list and all commands. Without one, _useEditorView becomes false and none of
        /// those are created.
        /// </summary>
        public GridLayoutViewModel(IUnityContainer container, ReportEditorViewModel editor)
            : base(container)
        {
            _gridControlOffsetThickness = new Thickness(0);
            _gridSettingsString = "";
            _printName = new LocalizedText { Text = "Printable sheet" };
            _stretchHeight = true;
            _stretchHeightValue = 1.0;
            _stretchWidth = true;
            _stretchWidthValue = 1.0;
            _useEditorView = true;
            _addPrintDate = true;
            _minYRatio = 0.5;
            _maxYRatio = 1.25;
            _gridPosition = new Point(0, 0);
            _cellPadding = new Thickness(0);
            _backgroundXAML = new DataRepositoryShared.RSXAMLString { Value = "" };
            // XElement.Parse requires the header markup to be well-formed XML, and ToString
            // reformats it. The $-prefixed tokens stay in the text as written.
            _printingHeaderXAML = new DataRepositoryShared.RSXAMLString
            {
                Value = XElement.Parse("<StackPanel Margin=\"5,5,5,5\"><TextBlock FontSize=\"26\" FontWeight=\"Bold\" Text=\"$PRINTNAME\"/><StackPanel Orientation=\"Horizontal\" Visibility=\"$TIMESPANVISIBILITY\"><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Width=\"150\" Text=\"$HEADERTIMESPAN\"/><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Text=\"$TIMESPAN\"/></StackPanel><StackPanel Orientation=\"Horizontal\" Visibility=\"$FILTERVISIBILITY\"><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Width=\"150\" Text=\"$HEADERFILTER\"/><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Text=\"$FILTER\"/></StackPanel><StackPanel Orientation=\"Horizontal\"><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Width=\"150\" Text=\"$HEADERPRINTTIME\"/><TextBlock FontFamily=\"Segoe UI\" FontSize=\"14\" Text=\"$PRINTTIME\"/></StackPanel><Rectangle Margin=\"0,10,0,20\" Height=\"1\" HorizontalAlignment=\"Stretch\" Fill=\"LightGray\"/></StackPanel>").ToString()
            };
            _cellBackgrounds = new List<FrameworkElement>();

            _container = container;
            // The dispatcher helper and log are resolved unconditionally. The window controller is
            // optional, and the edit popups use ?. so they do nothing without one.
            _dispatcherHelper = _container.Resolve<Framework.Infrastructure.Threading.IDispatcherHelper>();
            _log = container.Resolve<Framework.Infrastructure.ILog>();

            if (_container.IsRegistered<IWindowController>())
            {
                _windowController = _container.Resolve<IWindowController>();
            }

            if (_container != null && editor != null)
            {
                this.LayoutGuid = Guid.NewGuid();

                this._editor = editor;

                AvailableFilters = new List<FilterItem>();

                // Filters are sorted by Name. Each FilterItem keeps the filter's full type name,
                // and AddFilterAction passes that item to the editor.
                var filters = _container.ResolveAll<IFilterViewModel>().OrderBy(a => a.Name).ToList();

                filters.ForEach(a =>
                {
                    AvailableFilters.Add(new FilterItem { DisplayName = a.Name, TypeName = a.GetType().FullName });
                });

                this.TabName = new LocalizedText { Text = "Layout" };

                // Size 1 with stretch on both axes gives a new cell a star weight of 1, so sibling
                // cells share the space equally.
                this.Height = 1.0;
                this.Width = 1.0;

                this.StretchHeight = true;
                this.StretchWidth = true;

                this.IsSingleCell = true;
                this.Tabs = null;

                this.AddColumn = new RelayCommand(AddColumnAction);
                this.AddRow = new RelayCommand(AddRowAction);
                this.AddFilter = new RelayCommand<FilterItem>(AddFilterAction);
                this.RemoveFilter = new RelayCommand(RemoveFilterAction);
                this.RemoveColumn = new RelayCommand(RemoveColumnAction);
                this.RemoveRow = new RelayCommand(RemoveRowAction);

                this.AddTab = new RelayCommand(AddTabAction);
                this.RemoveTab = new RelayCommand(RemoveTabAction);

                this.RemoveCellColumn = new RelayCommand(RemoveCellColumnAction);
                this.RemoveCellRow = new RelayCommand(RemoveCellRowAction);
                this.AddRowAbove = new RelayCommand(AddRowAboveAction);
                this.AddRowBelow = new RelayCommand(AddRowBelowAction);
                this.AddColumnLeft = new RelayCommand(AddColumnLeftAction);
                this.AddColumnRight = new RelayCommand(AddColumnRightAction);

                this.MoveUp = new RelayCommand(MoveUpAction);
                this.MoveDown = new RelayCommand(MoveDownAction);
                this.MoveLeft = new RelayCommand(MoveLeftAction);
                this.MoveRight = new RelayCommand(MoveRightAction);

                this.EditPrintHeader = new RelayCommand(EditPrintHeaderAction);

                this.EditBackground = new RelayCommand(EditBackgroundAction);
            }
            else
            {
                _useEditorView = false;
            }
        }

        private void AddFilterAction(FilterItem filterItem)
        {
            // The editor creates the filter from the chosen item, and the resulting filter is
            // attached to this cell.
            this.AddFilterToCell(_editor.AddFilterItem(filterItem));
        }

        private void RemoveFilterAction()
        {
            if (CellContent != null)
            {
                // The filter's Layout is reset to Guid.Empty, unlinking it from this layout,
                // before the editor removes it.
                CellContent.Layout = Guid.Empty;
                this._editor.RemoveFilter(CellContent);
            }
        }

        private void MoveRightAction()
        {
            // The deltas are in grid units (+1 column here). A node without a Parent ignores this
            // command and the other Parent-forwarding commands below.
            Parent?.MoveThis(this, 1, 0);
        }

        private void MoveLeftAction()
        {
            Parent?.MoveThis(this, -1, 0);
        }

        private void MoveDownAction()
        {
            Parent?.MoveThis(this, 0, 1);
        }

        private void MoveUpAction()
        {
            Parent?.MoveThis(this, 0, -1);
        }

        private void AddColumnRightAction()
        {
            Parent?.AddColumnsNextToThis(false, this);
        }

        private void AddColumnLeftAction()
        {
            Parent?.AddColumnsNextToThis(true, this);
        }

        private void AddRowBelowAction()
        {
            Parent?.AddRowNextToThis(false, this);
        }

        private void AddRowAboveAction()
        {
            Parent?.AddRowNextToThis(true, this);
        }

        private void RemoveTabAction()
        {
            Parent?.RemoveThisTab(this);
        }

        private void RemoveCellRowAction()
        {
            Parent?.RemoveThisRow(this);
        }

        /// <summary>
        /// The first call turns this node into a tab container by moving its current content into a
        /// new default tab. Later calls append an empty tab that inherits CellPadding.
        /// </summary>
        private void AddTabAction()
        {
            if (Tabs == null)
            {
                Tabs = new System.Collections.ObjectModel.ObservableCollection<GridLayoutViewModel>();
                
                // The ParameterOverride passes the same editor, so the new tab is built in editor
                // view with its commands.
                var defaultCell = _container.Resolve<GridLayoutViewModel>(new ParameterOverride("editor", _editor));
                defaultCell.CellPadding = this.CellPadding; //sets style correctly
                defaultCell.Parent = this;

                this.IsSingleCell = false;

                // With no grid, a filter in this cell moves into the tab. If there is no filter
                // either, the tab starts empty with the default name.
                if (Cells == null)
                {
                    if (CellContent != null)
                    {
                        defaultCell.AddFilterToCell(CellContent);
                        CellContent = null;
                    }
                }
                else
                {
                    defaultCell.TransferFromSingleCell();

                    defaultCell.TabName = this.TabName;

                    // The whole grid moves to the tab, and this node's Cells becomes null so it no
                    // longer renders a grid.
                    defaultCell.Cells = this.Cells;
                    this.Cells = null;

                    defaultCell.Parent = this;

                    // The tab takes over this node's print settings. The container is then made
                    // non-printable and its settings are reset to the defaults shown.
                    defaultCell.IsPrintable = this.IsPrintable;
                    defaultCell.PrintingAddDate = this.PrintingAddDate;
                    defaultCell.PrintingAddDataTimespan = this.PrintingAddDataTimespan;
                    defaultCell.PrintingAddDataSummary = this.PrintingAddDataSummary;

                    this.IsPrintable = false;
                    this.PrintingAddDate = true;
                    this.PrintingAddDataTimespan = true;
                    this.PrintingAddDataSummary = false;

                    // Clearing the old holder releases the moved child views so they can be placed
                    // under the tab's holder.
                    if (_builtHolder != null)
                    {
                        _builtHolder.Children.Clear();
                    }
                }

                this.TabName = new LocalizedText { Text = "Tab Container" };

                Tabs.Add(defaultCell);

                // The setter returns early when the index is already 0, so visibility is then
                // handled by the NotifyThisLayout and RefreshLayout calls below.
                this.CurrentTabIndex = 0;

                this.NotifyThisLayout();

                defaultCell.RefreshLayout();
            }
            else
            {
                // An added tab is an empty editor-view node. Notifying Tabs lets bound views pick
                // up the new item.
                var newCell = _container.Resolve<GridLayoutViewModel>(new ParameterOverride("editor", _editor));
                newCell.CellPadding = this.CellPadding;
                newCell.Parent = this;
                Tabs.Add(newCell);
                NotifyPropertyChangedGUI(() => this.Tabs);

                newCell.RefreshLayout();
            }
        }

        private void RemoveCellColumnAction()
        {
            Parent?.RemoveThisColumn(this);
        }

        private void RemoveRowAction()
        {
            // Only the last row is removed, and only when more than one row exists. When at most
            // one row and one column remain, the grid collapses back to a single cell. For
            // example, a 2x1 grid becomes 1x1 and Cells is set to null.
            if (Cells != null)
            {
                if (Cells.Count > 1 && Cells[0].Count > 0)
                {
                    Cells.RemoveAt(Cells.Count - 1);
                }

                if (Cells.Count <= 1 && Cells[0].Count <= 1)
                {
                    Cells = null;
                    IsSingleCell = true;
                    NotifyPropertyChangedGUI(() => this.IsSingleCell);
                }
            }
            RefreshLayout();
        }

        private void RemoveColumnAction()
        {
            // The last cell of every row that has more than one is removed. For example, a 1x3
            // grid becomes 1x2, and another call gives 1x1, which collapses to a single cell.
            if (Cells != null)
            {
                if (Cells.Count > 0 && Cells[0].Count > 1)
                {
                    foreach (var row in Cells)
                    {
                        if (row.Count > 1)
                        {
                            row.RemoveAt(row.Count - 1);
                        }
                    }
                }

                if (Cells.Count <= 1 && Cells[0].Count <= 1)
                {
                    Cells = null;
                    IsSingleCell = true;
                    NotifyPropertyChangedGUI(() => this.IsSingleCell);
                }
            }
            RefreshLayout();
        }

        /// <summary>
        /// The visibility is applied to this node's background adorners and then recursively to the
        /// grid children. Tabs are not visited.
        /// </summary>
        public void CellBackgroundVisibility(Visibility visibility)
        {
            foreach (var backGround in _cellBackgrounds)
            {
                backGround.Visibility = visibility;
            }

            if (Cells != null)
            {
                foreach (var row in Cells)
                {
                    foreach (var cell in row)
                    {
                        cell.CellBackgroundVisibility(visibility);
                    }
                }
            }
        }

        public void EditPrintHeaderAction()
        {
            // The XAML editor gets this node, the property name and the current XAML as
            // constructor overrides, and is shown through the optional window controller.
            _windowController?.ShowViewPopup(_container.Resolve<XamlEditorViewModel>(
                new ParameterOverride("item", this),
                new ParameterOverride("propertyName", "PrintingHeaderXAML"),
                new ParameterOverride("xaml", PrintingHeaderXAML.ToString())
                ), false, "", null, null, null, 798, 598, true, null, false);
        }

        public void EditBackgroundAction()
        {
            // This works the same way as EditPrintHeaderAction, but targets BackgroundXAML.
            _windowController?.ShowViewPopup(_container.Resolve<XamlEditorViewModel>(
                new ParameterOverride("item", this),
                new ParameterOverride("propertyName", "BackgroundXAML"),
                new ParameterOverride("xaml", BackgroundXAML.ToString())
                ), false, "", null, null, null, 798, 598, true, null, false);
        }

        /// <summary>
        /// Handlers are detached while _builtHolder is still set. Then disposable children of the
        /// holder are disposed and grid children are disposed recursively, skipping this node
        /// itself. Any exception is swallowed, so base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposed)
        {
            try
            {
                RemoveEventHandlers();

                if (_editor != null)
                {
                    _editor.Dispose();
                    _editor = null;
                }

                if (_builtHolder != null)
                {
                    foreach (var child in _builtHolder.Children)
                    {
                        if (child is IDisposable)
                        {
                            (child as IDisposable).Dispose();
                        }
                    }
                    _builtHolder.Children.Clear();
                    _builtHolder = null;
                }

                if (Cells != null)
                {
                    foreach (var row in Cells)
                    {
                        if (row != null)
                        {
                            foreach (var cell in row)
                            {
                                if (cell != this)
                                {
                                    cell.Dispose();
                                }
                            }
                            row.Clear();
                        }
                    }
                    Cells.Clear();
                }
                this.View = null;
            }
            catch
            {
                ;
            }

            base.Dispose(disposed);
        }

        /// <summary>
        /// Detaches holder_LayoutUpdated from the outer holder and, when scrolling is on and the
        /// holder wraps a ScrollViewer, from its content. That content is the inner holder the
        /// filter branch subscribed. The current scroll flags decide whether the inner content is
        /// checked, and exceptions are swallowed.
        /// </summary>
        private void RemoveEventHandlers()
        {
            try
            {
                if (_builtHolder != null)
                {
                    _builtHolder.SizeChanged -= holder_LayoutUpdated;

                    if (!_useEditorView)
                    {
                        if (HorizontalScroll || VerticalScroll)
                        {
                            if (_builtHolder.Children.Count == 1 && (_builtHolder.Children[0] as ScrollViewer) != null)
                            {
                                (((_builtHolder.Children[0] as ScrollViewer).Content) as FrameworkElement).SizeChanged -= holder_LayoutUpdated;
                            }
                        }
                    }
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// Collects sheets depth-first: this node first, then grid children row by row, then tabs.
        /// PrintableObject is the last holder built by BuiltCellContent, so the tree must have been
        /// built before calling this.
        /// </summary>
        public List<PrintObject> GetPrintableOjects()
        {
            var result = new List<PrintObject>();
            if (IsPrintable)
            {
                result.Add(new PrintObject
                {
                    PrintName = CustomPrintName ? _printName.DisplayText : TabName.DisplayText,
                    PrintableObject = _builtHolder,
                    PrintObjectProvider = this
                });
            }
            if (Cells != null)
            {
                foreach (var row in Cells)
                {
                    foreach (var cell in row)
                    {
                        result.AddRange(cell.GetPrintableOjects());
                    }
                }
            }
            if (Tabs != null)
            {
                foreach (var tab in Tabs)
                {
                    result.AddRange(tab.GetPrintableOjects());
                }
            }
            return result;
        }

        /// <summary>
        /// Swaps the cell with its neighbour at the offset, and ignores moves off the grid. For
        /// example, in a 3-column grid a cell at X=2 moving right gets newX 3 and stays put. Moving
        /// left, it swaps with Cells[0][1].
        /// </summary>
        public void MoveThis(GridLayoutViewModel cell, int deltaX, int deltaY)
        {
            if (!HasTabs && Cells != null)
            {
                var newX = (int)cell._gridPosition.X + deltaX;
                var newY = (int)cell._gridPosition.Y + deltaY;
                var oldX = (int)cell._gridPosition.X;
                var oldY = (int)cell._gridPosition.Y;

                if (newX >= 0 && newX < Cells[0].Count && newY >= 0 && newY < Cells.Count)
                {
                    var otherCell = Cells[newY][newX];

                    Cells[newY][newX] = cell;
                    Cells[oldY][oldX] = otherCell;

                    UpdateCellPositions();

                    RefreshLayout();
                }
            }
        }

        /// <summary>
        /// Inserts one cell per row beside the instance's column. For example, with 3 columns, an
        /// instance at X=1 inserting right uses index 2, while one at X=2 gets index 3, which
        /// equals the count, so the cell is appended. Outside editor view a null is inserted
        /// instead of a cell.
        /// </summary>
        public void AddColumnsNextToThis(bool left, GridLayoutViewModel instance)
        {
            if (!HasTabs && Cells != null)
            {
                var columnIndex = (int)instance._gridPosition.X;

                var addAtTheEnd = false;

                if (!left)
                {
                    columnIndex++;

                }

                if (columnIndex >= Cells[0].Count)
                {
                    addAtTheEnd = true;
                }

                var currentRow = 0;

                foreach (var row in Cells)
                {
                    GridLayoutViewModel newCell = null;

                    if (_useEditorView)
                    {
                        newCell = _container.Resolve<GridLayoutViewModel>(new ParameterOverride("editor", _editor));
                        newCell.CellPadding = CellPadding;
                    }

                    if (!addAtTheEnd)
                    {
                        row.Insert(columnIndex, newCell);
                    }
                    else
                    {
                        row.Add(newCell);
                    }

                    if (newCell != null)
                    {
                        newCell.Parent = this;
                        newCell._gridPosition.X = columnIndex;
                        newCell._gridPosition.Y = currentRow;
                    }

                    currentRow++;
                }

                // Renumbering fixes the positions of every cell shifted right by the insert.
                UpdateCellPositions();

                RefreshLayout();
            }
        }

        public void AddRowNextToThis(bool above, GridLayoutViewModel instance)
        {
            if (!HasTabs && Cells != null)
            {
                // The column count is read before inserting. An insert above row 0 makes the new,
                // empty row Cells[0].
                var numColumns = Cells[0].Count;

                var rowIndex = (int)instance._gridPosition.Y;

                if (above)
                {
                    Cells.Insert(rowIndex, new List<GridLayoutViewModel>());
                }
                else
                {
                    // For example, in a 3-row grid an instance at Y=2 inserting below gets
                    // rowIndex 3 and the row is appended. At Y=0 it is inserted at index 1.
                    rowIndex++;

                    if (rowIndex >= Cells.Count)
                    {
                        Cells.Add(new List<GridLayoutViewModel>());

                        rowIndex = Cells.Count - 1;
                    }
                    else
                    {
                        Cells.Insert(rowIndex, new List<GridLayoutViewModel>());
                    }
                }

                for (int i = 0; i < numColumns; i++)
                {
                    GridLayoutViewModel newCell = null;

                    if (_useEditorView)
                    {
                        newCell = _container.Resolve<GridLayoutViewModel>(new ParameterOverride("editor", _editor));
                        newCell.CellPadding = CellPadding;
                    }

                    Cells[rowIndex].Add(newCell);

                    if (newCell != null)
                    {
                        newCell.Parent = this;
                        newCell._gridPosition.X = i;
                        newCell._gridPosition.Y = rowIndex;
                    }
                }

                UpdateCellPositions();

                RefreshLayout();
            }
        }

        /// <summary>
        /// The tab's content is detached before the tab is removed from the list, and the layout is
        /// then refreshed.
        /// </summary>
        public void RemoveThisTab(GridLayoutViewModel tab)
        {
            if (this.HasTabs)
            {
                tab.DetachContent();
                this.Tabs.Remove(tab);
                this.RefreshLayout();
            }
        }

        /// <summary>
        /// Detaches and removes the instance's whole row. This collapses to a single cell only when
        /// no rows or columns remain, unlike RemoveRowAction, which collapses at 1x1. For example,
        /// removing the row of a 1x3 grid leaves Cells empty, so it becomes null.
        /// </summary>
        public void RemoveThisRow(GridLayoutViewModel cellInst)
        {
            if (!HasTabs && Cells != null)
            {
                foreach (GridLayoutViewModel child in Cells[(int)cellInst._gridPosition.Y])
                {
                    child.DetachContent();
                }

                Cells.RemoveAt((int)cellInst._gridPosition.Y);

                if (Cells.Count < 1 || Cells[0].Count < 1)
                {
                    Cells = null;
                    IsSingleCell = true;
                    NotifyPropertyChangedGUI(() => this.IsSingleCell);
                }
                else
                {
                    UpdateCellPositions();
                }

                RefreshLayout();
            }
        }

        public void RemoveThisColumn(GridLayoutViewModel cellInst)
        {
            if (!HasTabs && Cells != null)
            {
                // The same X is used for every row, since the instance's position is not changed
                // during the loop.
                foreach (var row in Cells)
                {
                    row[(int)cellInst._gridPosition.X].DetachContent();
                    row.RemoveAt((int)cellInst._gridPosition.X);
                }

                if (Cells.Count < 1 || Cells[0].Count < 1)
                {
                    Cells = null;
                    IsSingleCell = true;
                    NotifyPropertyChangedGUI(() => this.IsSingleCell);
                }
                else
                {
                    UpdateCellPositions();
                }

                RefreshLayout();
            }
        }

        /// <summary>
        /// Resets each child's X to its column index and Y to its row index. MoveThis and the
        /// insert and remove methods index Cells by these positions, so this must run after every
        /// structural change.
        /// </summary>
        public void UpdateCellPositions()
        {
            if (Cells != null)
            {
                int row = 0;
                foreach (var childRow in Cells)
                {
                    int column = 0;
                    foreach (var child in childRow)
                    {
                        child._gridPosition.X = column;
                        child._gridPosition.Y = row;
                        column++;
                    }
                    row++;
                }
            }
        }
    }

    #endregion Grid Layout ViewModel
}
