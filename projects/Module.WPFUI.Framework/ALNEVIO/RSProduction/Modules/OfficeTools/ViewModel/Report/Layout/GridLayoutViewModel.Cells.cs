using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System.Xml.Linq;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using System.Windows.Media;
using System.Windows;
using System.Linq.Expressions;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Printing;
using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout
{
    /// <summary>
    /// Defines a layout viewmodel for a grid report layout
    /// </summary>
    public partial class GridLayoutViewModel : ViewModelBase, ILayout, IPrintObjectContentProvider
    {
        #region -- Grid Properties --

        /// <summary>
        /// This is a bit cumbersome method, but parent can remain attached to the cell if we just remove the cell content out of it. The built cells will remain in memory regardless.
        /// This will cause the cells and their children to render when they shouldn't. So we need to tell the cell that it has no parent, for now. When it rebuilds, 
        /// it'll add itself to the parent again.
        /// </summary>
        /// <param name="childCtrl"></param>
        /// <returns></returns>
        private FrameworkElement TryRemoveParent(FrameworkElement childCtrl)
        {
            if (childCtrl != null && childCtrl.Parent != null)
            {
                // Any parent that is not a Decorator is treated as a Panel.
                if (childCtrl.Parent is Decorator)
                {
                    (childCtrl.Parent as Decorator).Child = null;
                }
                else
                {
                    (childCtrl.Parent as Panel).Children.Remove(childCtrl);
                }
            }
            return childCtrl;
        }

        #endregion

        #region -- Holder EventHandlers --

        /// <summary>
        /// When we resize a holder \ cell, we want to update the content dimensions
        /// </summary>
        private void holder_LayoutUpdated(object sender, SizeChangedEventArgs e)
        {
            // Example: a 200 x 100 holder with padding 5 on each side gives content of 190 x 90.
            // Padding larger than the holder clamps the size to 0.
            var calcWidth = _builtHolder.ActualWidth - (CellPadding.Left + CellPadding.Right);
            var calcHeight = _builtHolder.ActualHeight - (CellPadding.Top + CellPadding.Bottom);
            
            if (calcWidth < 0) { calcWidth = 0; }
            if (calcHeight < 0) { calcHeight = 0; }
            
            if (CellContent != null)
            {
                // ActualWidth is a double. Values at or above Int32.MaxValue, such as infinity,
                // leave the content size unchanged rather than being cast.
                if (calcWidth < Int32.MaxValue)
                {
                    CellContent.Width = (int) calcWidth;
                }
                if (calcHeight < Int32.MaxValue)
                {
                    CellContent.Height = (int) calcHeight;
                }
            }
        }

        #endregion

        #region -- Public Methods and Properties --

        /// <summary>
        /// Shows or hides the content of this layout and of every nested cell and tab
        /// </summary>
        /// <param name="visible"></param>
        public void SetVisibilityContent(bool visible)
        {
            // Applies to the whole subtree, including tabs that are not selected.
            if (CellContent != null)
            {
                CellContent.Hide = !visible;
            }

            if (Cells != null)
            {
                foreach (var rowList in Cells)
                {
                    foreach (var cell in rowList)
                    {
                        cell.SetVisibilityContent(visible);
                    }
                }
            }

            if (Tabs != null)
            {
                foreach (var tab in Tabs)
                {
                    tab.SetVisibilityContent(visible);
                }
            }
        }

        /// <summary>
        /// Parses the current settings in the designed template and builds the viewmodel layout
        /// needed to render the report.
        /// </summary>
        /// <param name="settingsString"></param>
        /// <param name="filters"></param>
        /// <returns></returns>
        public static GridLayoutViewModel BuildLayoutFromSettings(string settingsString,
            List<FilterViewModelBase> filters,
            bool editorView,
            ReportEditorViewModel editor,
            IUnityContainer container)
        {
            var log = container.Resolve<ILog>();

            // Wrapping in a root element lets the concatenated per-layout elements parse as one
            // XML document.
            var settings = XElement.Parse(String.Format("<root>{0}</root>", settingsString));

            List<GridLayoutViewModel> builtCells = new List<GridLayoutViewModel>();
            GridLayoutViewModel rootViewModel = null;

            // Nodes are built in saved order, and each layout can only find children built before
            // it. The last node becomes the returned root.
            foreach (var node in settings.Nodes())
            {
                if (editorView)
                {
                    // In the editor, the cell is resolved from the container with the editor
                    // injected. The view-only path constructs it without an editor.
                    rootViewModel = container.Resolve<GridLayoutViewModel>(new ParameterOverride("editor", editor));
                }
                else
                {
                    rootViewModel = new GridLayoutViewModel(container, null);
                }

                rootViewModel.ParseSettings(node.ToString());
                rootViewModel.BuildCells(builtCells, filters);
                builtCells.Add(rootViewModel);
            }

            rootViewModel.RefreshFromTheTop();
            return rootViewModel;
        }

        /// <summary>
        /// Helper method for building views
        /// </summary>
        /// <param name="settingsString"></param>
        /// <param name="filters"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public static GridLayoutViewModel BuildView(string settingsString,
            List<FilterViewModelBase> filters,
            IUnityContainer container)
        {
            return GridLayoutViewModel.BuildLayoutFromSettings(settingsString, filters, false, null, container);
        }

        /// <summary>
        /// Parses the settings string for this viewmodel
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="settingsString"></param>
        public static void ParseSettings(Object instance, string settingsString)
        {
            FilterViewModelBase.ParseSettings(instance, settingsString, true, null);
        }

        /// <summary>
        /// Adds a new column to this grid, makes sure to push in the width of the newly created 
        /// columns from the existing
        /// </summary>
        public void AddColumnAction()
        {
            //Update the main layout.
            AddColumnWithoutRefresh();
            //Update the rest of the report
            RefreshLayout();
        }

        /// <summary>
        /// Updates any shared parent settings or highlights
        /// </summary>
        private void UpdateParentRowColumnHighlights()
        {
            // Tab pages share no rows or columns, so no sibling is marked under a tab container.
            if (Parent != null && !Parent.HasTabs)
            {
                foreach (List<GridLayoutViewModel> rowList in Parent.Cells)
                {
                    foreach (GridLayoutViewModel cell in rowList)
                    {
                        if (cell != this)
                        {
                            if (cell._gridPosition.X == this._gridPosition.X || cell._gridPosition.Y == this._gridPosition.Y)
                            {
                                // Has same row\column
                                cell.HighlightRowCol = true;
                                NotifyIcons();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates any sibling layout elements that needs to update its appearance or settings
        /// when we make an action for this specific layout cell
        /// </summary>
        private void UpdateParentRowColumnAttributes()
        {
            // Tab pages share no rows or columns, so nothing is synced under a tab container.
            if (Parent != null && !Parent.HasTabs)
            {
                foreach (List<GridLayoutViewModel> rowList in Parent.Cells)
                {
                    foreach (GridLayoutViewModel cell in rowList)
                    {
                        if (cell != this)
                        {
                            // Fields are set directly, bypassing the property setters, so
                            // NotifyIcons is raised for each sibling below. A sibling matches
                            // either the column or the row, never both, since only this cell sits
                            // at both.
                            if (cell._gridPosition.X == this._gridPosition.X)
                            {
                                // Has same column
                                cell._stretchWidth = this._stretchWidth;
                                cell._stretchWidthValue = this._stretchWidthValue;
                                cell._autoWidth = this._autoWidth;
                                cell._minimumWidthValue = this._minimumWidthValue;
                                cell._absoluteWidth = this._absoluteWidth;
                                cell._absoluteWidthValue = this._absoluteWidthValue;
                            }
                            else if (cell._gridPosition.Y == this._gridPosition.Y)
                            {
                                // Has same row
                                cell._stretchHeight = this._stretchHeight;
                                cell._stretchHeightValue = this._stretchHeightValue;
                                cell._autoHeight = this._autoHeight;
                                cell._minimumHeightValue = this._minimumHeightValue;
                                cell._absoluteHeight = this._absoluteHeight;
                                cell._absoluteHeightValue = this._absoluteHeightValue;
                            }

                            cell.NotifyIcons();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new filter to this cell
        /// </summary>
        /// <param name="filter"></param>
        public void AddFilterToCell(FilterViewModelBase filter)
        {
            // Dropping a filter onto the cell that already holds it only refreshes its size and
            // position.
            if (filter.LayoutInstance == this)
            {
                UpdateCellContent();
                return;
            }

            if (CellContent != null)
            {
                // If the current content doesn't belong to this layout we can simply discard it,
                // otherwise detach it properly from this cell
                if (!CellContent.LayoutInstance.Equals(this) || 
                    CellContent.Layout != LayoutGuid)
                {
                    CellContent = null;
                } 
                else
                {
                    DetachContent();                    
                }
            }

            // The source layout is detached before this filter is linked here, because
            // DetachContent resets the filter's LayoutInstance and Layout. Running it after the
            // assignments below would undo them.
            if (filter.LayoutInstance != null && !filter.LayoutInstance.Equals(this))
            {
                // Remove the parent layout if we're just making a move from one
                // layout to another layout and that's a FIRM DROP
                var newLayout = filter.LayoutInstance as GridLayoutViewModel;
                // Assumes the previous owner is a GridLayoutViewModel.
                newLayout.DetachContent();
            }
            
            filter.LayoutInstance = this;
            filter.Layout = LayoutGuid;
            filter.VisibleDuringRendering = true;
            CellContent = filter;
            UpdateCellContent();
        }

        /// <summary>
        /// Adds a row to this grid, also adds a column if there's no other
        /// column in the grid layout
        /// </summary>
        public void AddRowAction()
        {
            //Update the main layout
            AddRowWithoutRefresh();
            //Update the rest of the report
            RefreshLayout();
        }

        /// <summary>
        /// Adds a new entry to a cell in the current grid layout
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void AddToCell(int x, int y, GridLayoutViewModel cellinst)
        {
            AddToCellWithoutRefresh(x,y,cellinst);
            RefreshLayout();
        }

        /// <summary>
        /// Builds the cells contained in this grid layout
        /// </summary>
        /// <param name="builtCells"></param>
        public void BuildCells(List<GridLayoutViewModel> builtCells, List<FilterViewModelBase> builtFilters)
        {
            if (!String.IsNullOrEmpty(_gridSettingsString))
            {
                // Tags are matched with Contains in this order, so a string holding "Tabs" is
                // always read as tabs. A string holding "EmptyCell" is never read as cells.
                if (_gridSettingsString.Contains("Tabs"))
                {
                    // Parse tab settings
                    IsSingleCell = false;

                    var tabs = _gridSettingsString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    Tabs = new ObservableCollection<GridLayoutViewModel>();
                    // Index 0 holds the tag before the first ':', so tab guids start at 1. A guid
                    // that doesn't parse or isn't built yet is skipped, and that tab is left out.
                    for (int tabCount = 1; tabCount < tabs.Count(); tabCount++)
                    {
                        Guid tabGuid;
                        if (Guid.TryParse(tabs[tabCount], out tabGuid))
                        {
                            var tabLayout = builtCells.FirstOrDefault(x => x.LayoutGuid.Equals(tabGuid));
                            if (tabLayout != null)
                            {
                                Tabs.Add(tabLayout);
                                tabLayout.Parent = this;
                            }
                        }
                    }
                }
                else if (_gridSettingsString.Contains("Content:"))
                {
                    // Parse content settings
                    Guid contentGuid;
                    // 8 is the length of "Content:", so the guid is expected right after that
                    // prefix at the start of the string.
                    if (Guid.TryParse(_gridSettingsString.Substring(8), out contentGuid))
                    {
                        CellContent = builtFilters.FirstOrDefault(x => x.Layout.Equals(contentGuid));
                        if (CellContent != null)
                        {
                            CellContent.LayoutInstance = this;
                        }
                    }
                }
                else if (!_gridSettingsString.Contains("EmptyCell") && _gridSettingsString.Contains("Cells."))
                {
                    // Parse cell settings
                    var cells = _gridSettingsString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                    if (cells.Count() > 1)
                    {
                        // The first token is "Cells.width.height": dim[1] is the column count and
                        // dim[2] the row count.
                        var dim = cells[0].Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                        int maxWidth = Int32.Parse(dim[1]);
                        int maxHeight = Int32.Parse(dim[2]);

                        //Try to convert it to a cell layout from a single cell
                        TransferFromSingleCell();

                        //Update the cell counts
                        for (int w = 1; w < maxHeight; w++)
                        {
                            AddRowWithoutRefresh();
                        }

                        for (int h = 1; h < maxWidth; h++)
                        {
                            AddColumnWithoutRefresh();
                        }

                        for (int i = 1; i < cells.Count(); i++)
                        {
                            Guid cellGuid;
                            // Each remaining entry is "x.y.guid".
                            var cellSplit = cells[i].Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                            if (Guid.TryParse(cellSplit[2], out cellGuid))
                            {
                                var layout = builtCells.FirstOrDefault(x => x.LayoutGuid.Equals(cellGuid));
                                int x = Int32.Parse(cellSplit[0]);
                                int y = Int32.Parse(cellSplit[1]);
                                AddToCellWithoutRefresh(x, y, layout);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the cell content is removed or overwritten by something else we need to free up the resources
        /// in memory by removing all references to the old container if we can.
        /// </summary>
        public void DetachContent()
        {
            // Both links on the filter are reset so it no longer points at this cell. Nested cells
            // and tabs are detached as well.
            if (CellContent != null)
            {
                CellContent.LayoutInstance = null;
                CellContent.Layout = Guid.Empty;
                CellContent = null;
            }

            if(Cells != null)
            {
                foreach (var rowList in Cells)
                {
                    foreach (var cell in rowList)
                    {
                        cell.DetachContent();
                    }
                }
            }

            if (Tabs != null)
            {
                foreach (var tab in Tabs)
                {
                    tab.DetachContent();
                }
            }
        }

        /// <summary>
        /// Draws a new cell content on this layout\cell if this cell uses this cell area
        /// </summary>
        /// <param name="position"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public bool DropOnCell(Point position, FilterViewModelBase filter)
        {
            bool successfullDrop = false;

            if(IsSingleCell)
            {
                // Uses the same inclusive hit test as HighlightCell.
                if (position.X >= _cellRenderPos.X &&
                    position.X <= _cellRenderPos.X + (int)(View as FrameworkElement).ActualWidth &&
                    position.Y >= _cellRenderPos.Y &&
                    position.Y <= _cellRenderPos.Y + (int)(View as FrameworkElement).ActualHeight)
                {
                    successfullDrop = true;
                    AddFilterToCell(filter);
                }
                // The highlight is cleared on every single cell visited, hit or not.
                this.Highlight = false;
            }
            else if (Tabs != null)
            {
                // Only the selected tab can take a drop.
                successfullDrop = CurrentTab.DropOnCell(position, filter);
            }
            else if (Cells != null)
            {
                foreach (var rowList in Cells)
                {
                    foreach (var cell in rowList)
                    {
                        if (cell.DropOnCell(position, filter))
                        {
                            successfullDrop = true;
                            break;
                        }
                    }

                    // Stops at the first cell that accepted the drop, so a filter is placed once.
                    if (successfullDrop) break;
                }
            }

            return successfullDrop;
        }

        /// <summary>
        /// Helper method to extend the core backbone of the diagram editor.
        /// No other container need this.
        /// </summary>
        /// <param name="cellInstance"></param>
        /// <returns></returns>
        public Point GetCellRenderPosition(GridLayoutViewModel cellInstance)
        {
            if (_editor != null && _editor.View != null)
            {
                try
                {
                    FrameworkElement cell = cellInstance.EditorView as FrameworkElement;
                    // A cell not attached to a visual parent has no position and falls through to
                    // the origin.
                    if (cell.Parent != null)
                    {
                        var reportParent = (_editor.View as ReportEditorView).diagram;
                        // The viewport origin is mapped from cell space into the diagram, then
                        // scaled by the zoom. For example, an offset of (100, 40) at zoom 1.5
                        // gives (150, 60).
                        Point offset = cell.TransformToVisual(reportParent).Transform(new Point(reportParent.Viewport.X, reportParent.Viewport.Y));
                        offset.X *= reportParent.Zoom;
                        offset.Y *= reportParent.Zoom;
                        return offset;
                    }
                }
                catch (Exception)
                {
                    //This is most likely because the report editor is loaded too quickly and
                    //there's no cells loaded for rendering.
                    return new Point(0, 0);
                }

            }

            return new Point(0, 0);
        }

        /// <summary>
        /// Highlight the cell where the mouse currently hovers, use this while dragging cells around
        /// </summary>
        /// <param name="position"></param>
        public GridLayoutViewModel HighlightCell(Point position, bool drag)
        {
            GridLayoutViewModel highlightLayout = null;

            if (this.IsSingleCell)
            {
                this.ParentHighlight = false;
                // Bounds are inclusive and sizes are truncated to whole pixels. On an edge shared
                // by two cells, the first cell visited in row-major order wins.
                if (position.X >= _cellRenderPos.X &&
                position.X <= _cellRenderPos.X + (int)(View as FrameworkElement).ActualWidth &&
                position.Y >= _cellRenderPos.Y &&
                position.Y <= _cellRenderPos.Y + (int)(View as FrameworkElement).ActualHeight)
                {
                    this.Highlight = true;
                    this.DragHighlight = drag;

                    if (this.Parent != null)
                    {
                        this.Parent.ParentHighlight = true;
                    }

                    // Returns without clearing HighlightRowCol; row and column marks are
                    // recomputed by the top-level call.
                    return this;
                }

                this.Highlight = false;
                this.HighlightRowCol = false;
                this.DragHighlight = false;
            }
            else
            {
                this.Highlight = false;
                this.HighlightRowCol = false;
                // Own flags are reset before visiting children, because a child that is hit sets
                // this ParentHighlight back to true during the walk.
                this.ParentHighlight = false;

                if (Tabs != null)
                {
                    if (CurrentTab != null)
                    {
                        highlightLayout = CurrentTab.HighlightCell(position, drag);
                    }
                }
                else if (Cells != null)
                {
                    foreach (var rowList in Cells)
                    {
                        foreach (var cell in rowList)
                        {
                            if (highlightLayout == null)
                            {
                                highlightLayout = cell.HighlightCell(position, drag);
                            }
                            else
                            {
                                // Remaining cells are still visited after a hit, so highlights
                                // left from the previous pointer position are cleared.
                                cell.HighlightCell(position, drag);
                            }
                        }
                    }
                }
            }
            
            if (highlightLayout != null)
            {
                // Only the outermost call marks the shared row and column, after the whole walk.
                // Misses that clear HighlightRowCol during the walk therefore cannot undo it.
                if(this.Parent == null)
                {
                    highlightLayout.UpdateParentRowColumnHighlights();
                }
            }

            return highlightLayout;
        }

        /// <summary>
        /// Notify the rendering engine about changes to this layout object
        /// </summary>
        public void NotifyThisLayout()
        {
            NotifyPropertyChangedGUI(() => IsSingleCell);
            NotifyPropertyChangedGUI(() => HasTabs);
            NotifyPropertyChangedGUI(() => BuiltCellContent);
            NotifyPropertyChangedGUI(() => Cells);
            NotifyPropertyChangedGUI(() => TabName);
            NotifyPropertyChangedGUI(() => LayoutDesc);
            NotifyPropertyChangedGUI(() => IsGridContainer);
            NotifyPropertyChangedGUI(() => Tabs);
            NotifyPropertyChangedGUI(() => Width);
            NotifyPropertyChangedGUI(() => Height);
            NotifyPropertyChangedGUI(() => InTab);

            NotifyIcons();
        }

        /// <summary>
        /// Notify the UI about icon statuses for this layout
        /// </summary>
        public void NotifyIcons() 
        {
            NotifyPropertyChangedGUI(() => StretchHeight);
            NotifyPropertyChangedGUI(() => StretchHeightValue);
            NotifyPropertyChangedGUI(() => StretchWidth);
            NotifyPropertyChangedGUI(() => StretchWidthValue);
            NotifyPropertyChangedGUI(() => AbsoluteHeight);
            NotifyPropertyChangedGUI(() => AbsoluteHeightValue);
            NotifyPropertyChangedGUI(() => AbsoluteWidth);
            NotifyPropertyChangedGUI(() => AbsoluteWidthValue);
            NotifyPropertyChangedGUI(() => AutoWidth);
            NotifyPropertyChangedGUI(() => AutoHeight);
        }

        /// <summary>
        /// Parses the current cell settings
        /// </summary>
        /// <param name="settingsString"></param>
        public void ParseSettings(string settingsString)
        {
            ParseSettings(this, settingsString);
        }

        /// <summary>
        /// Refreshes any contents add to a cell, recursively
        /// </summary>
        public void RefreshCellContents()
        {
            // Tell the built cells to update their layout
            if (_builtHolder != null)
            {
                // Layout is forced first so the sizes read by UpdateCellContent are current.
                _builtHolder.UpdateLayout();
            }
            else if (EditorView != null)
            {
                (EditorView as FrameworkElement).UpdateLayout();
            }

            // Update content of this layout
            UpdateCellContent();

            // Update any nested grids and cells
            if (Cells != null)
            {
                foreach (var rowList in Cells)
                {
                    foreach (var cell in rowList)
                    {
                        cell.RefreshCellContents();
                    }
                }
            }

            if (HasTabs)
            {
                // Only the selected tab is refreshed.
                CurrentTab.RefreshCellContents();
            }
        }

        /// <summary>
        /// If we've added new filters or tabs somewhere we need to refresh the entire layout without ever updating
        /// the parent layouts that already exists
        /// </summary>
        public void RefreshFromTheTop()
        {
            if (!_useEditorView)
            {
                // Only refresh if we're on the designer
                return;
            }

            // Children are refreshed before this layout. Unlike RefreshLayout, parents are never
            // visited.
            if(Cells != null && Cells.Count > 0)
            {
                foreach (var rowList in Cells)
                {
                    foreach (var cell in rowList)
                    {
                        cell.RefreshFromTheTop();
                    }
                }
            }

            if (HasTabs)
            {
                foreach (var tab in Tabs)
                {
                    tab.RefreshFromTheTop();
                }
            }
            
            //Update the main layout
            if (View != null)
            {
                (View as FrameworkElement).UpdateLayout();
            }
            
            //Update the current cell ui
            NotifyThisLayout();

            //Update all the cell
            RefreshCellContents();
        }

        /// <summary>
        /// Refreshes this layout and any cell content placed in it
        /// </summary>
        public void RefreshLayout()
        {
            if (!_useEditorView)
            {
                // Only refresh if we're on the designer
                return;
            }

            // Walks up to the root first, and each parent's refresh re-runs RefreshCellContents
            // over its whole subtree. Only then is this cell's sizing copied to its row and column
            // siblings.
            if (Parent != null)
            {
                Parent.RefreshLayout();
                
                UpdateParentRowColumnAttributes();
            }

            //Update the main layout
            if (View != null)
            {
                (View as FrameworkElement).UpdateLayout();
            }
            
            //Update the current cell ui
            NotifyThisLayout();

            //Update all the cell
            RefreshCellContents();
        }

        /// <summary>
        /// Converts this layout to a grid layout containing more than one cell.
        /// </summary>
        public void TransferFromSingleCell()
        {
            Cells = new List<List<GridLayoutViewModel>>();
            Cells.Add(new List<GridLayoutViewModel>());
            if (_useEditorView)
            {
                var cell = _container.Resolve<GridLayoutViewModel>(new ParameterOverride("editor", _editor));
                cell.CellPadding = this.CellPadding;
                Cells[0].Add(cell);
            }
            else
            {
                Cells[0].Add(new GridLayoutViewModel(_container, null));
            }
            // Existing content moves into cell [0][0], so converting a filled single cell keeps
            // its filter.
            Cells[0][0].CellContent = this.CellContent;
            if (Cells[0][0].CellContent != null)
            {
                Cells[0][0].CellContent.LayoutInstance = Cells[0][0];
                Cells[0][0].CellContent.Layout = Cells[0][0].LayoutGuid;
            }
            Cells[0][0].Parent = this;
            CellContent = null;
            IsSingleCell = false;

            NotifyPropertyChangedGUI(() => IsSingleCell);
            NotifyPropertyChangedGUI(() => IsGridContainer);

            Cells[0][0].UpdateCellContent();
        }

        /// <summary>
        /// After we might have changed the cell content we need to update the 
        /// runtime status of CellContent
        /// </summary>
        public void UpdateCellContent()
        {
            if (View != null)
            {
                _cellRenderPos = GetCellRenderPosition(this);
                int calcWidth = CalculatedActualWidth;
                int calcHeight = CalculatedActualHeight;

                // A cell not yet measured reports 0. The content then keeps its previous size and
                // position.
                if (CellContent != null && calcWidth > 0 && calcHeight > 0)
                {
                    CellContent.Width = calcWidth;
                    CellContent.Height = calcHeight;

                    // Content is placed inside the padding. A cell at (50, 20) with left padding 4
                    // and top padding 2 puts content at (54, 22).
                    CellContent.Position = new Point(this._cellRenderPos.X + CellPadding.Left, this._cellRenderPos.Y + CellPadding.Top);

                    NotifyPropertyChanged(() => CellContent);
                }

                // While stretching, the absolute value tracks the measured size, including 0
                // before measurement.
                if (StretchHeight)
                {
                    AbsoluteHeightValue = calcHeight;
                }

                if (StretchWidth)
                {
                    AbsoluteWidthValue = calcWidth;
                }
            }
        }

        /// <summary>
        /// Updates the padding between cells
        /// </summary>
        public void UpdateCellPadding()
        {
            if (Cells != null)
            {
                foreach (var rowList in Cells)
                {
                    foreach (var cell in rowList)
                    {
                        // Padding is pushed down and overwrites any padding set on nested cells.
                        cell.CellPadding = this.CellPadding;
                        cell.UpdateCellPadding();
                    }
                }
            }

            if (HasTabs)
            {
                NotifyPropertyChangedGUI(() => CellPadding);
                foreach (var tab in Tabs)
                {
                    tab.CellPadding = this.CellPadding;
                    tab.UpdateCellPadding();
                }
            }

            RefreshCellContents();
        }

        #endregion

        #region -- Grid Layout Manipulation --

        /// <summary>
        /// Adds a column without any refresh
        /// </summary>
        private void AddColumnWithoutRefresh()
        {
            if (IsSingleCell)
            {
                TransferFromSingleCell();
            }

            int y = 0;
            foreach (var row in Cells)
            {
                // Outside the editor the slot stays null. BuildCells later fills it through
                // AddToCellWithoutRefresh, and HasAnyCellSource skips null cells.
                GridLayoutViewModel cell = null; 
                if (_useEditorView)
                {
                    cell = _container.Resolve<GridLayoutViewModel>(new ParameterOverride("editor", _editor));
                    cell.CellPadding = this.CellPadding;
                }

                if (cell != null)
                {
                    cell.Parent = this;
                    cell._gridPosition.Y = y;
                    // row.Count before the Add is the index of the new cell, so X matches its
                    // slot.
                    cell._gridPosition.X = row.Count;
                }

                row.Add(cell);
                y++;
            }
        }

        /// <summary>
        /// Adds a new row with associated columns
        /// </summary>
        private void AddRowWithoutRefresh()
        {
            if (IsSingleCell)
            {
                TransferFromSingleCell();
            }

            Cells.Add(new List<GridLayoutViewModel>());

            int x = 0;
            int y = Cells.Count - 1;
            foreach (var cell in Cells[0])
            {
                GridLayoutViewModel newCell = null;
                if (_useEditorView)
                {
                    newCell = _container.Resolve<GridLayoutViewModel>(new ParameterOverride("editor", _editor));
                    newCell.CellPadding = this.CellPadding;
                }

                if (newCell != null)
                {
                    newCell.Parent = this;
                    newCell._gridPosition.X = x;
                    newCell._gridPosition.Y = y;
                }

                Cells[Cells.Count - 1].Add(newCell);
                x++;
            }
        }

        /// <summary>
        /// Adds a new cell to the currently grid layout
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="cellinst"></param>
        private void AddToCellWithoutRefresh(int x, int y, GridLayoutViewModel cellinst)
        {
            // Column bounds come from the first row, since adding rows and columns keeps every row
            // the same length. A position outside the grid is ignored.
            if (Cells != null && Cells.Count > y && Cells[0].Count > x)
            {
                cellinst.Parent = this;
                cellinst._gridPosition.X = x;
                cellinst._gridPosition.Y = y;
                Cells[y][x] = cellinst;
            }
        }

        /// <summary>
        /// Gets the settings string of the currently layouted grid
        /// </summary>
        /// <returns></returns>
        private string GetSettings()
        {
            string settingsString = "";

            if (this.Cells != null)
            {
                foreach (var rowList in Cells)
                {
                    foreach (var cell in rowList)
                    {
                        settingsString += cell.GetSettings();
                    }
                }
            }
            else if(Tabs != null)
            {
                foreach (var tab in Tabs)
                {
                    settingsString += tab.GetSettings();
                }
            }

            // Children are written before this layout's own GridSettings. When the text is read
            // back, each child's guid is therefore already in builtCells by the time the parent
            // that references it is parsed.
            settingsString += FilterViewModelBase.GetSettingsString(this, "GridSettings", null);

            return settingsString;
        }

        /// <summary>
        /// Returns true when this layout tree contains actual cell content. Layouts with no source can be filtered out
        /// of rendering to prevent false empty cells.
        /// </summary>
        public bool HasAnyCellSource()
        {
            // Content whose Source is empty counts as having no source.
            if (CellContent?.Source != null && CellContent.Source.Any())
            {
                return true;
            }

            if (Cells != null)
            {
                foreach (var rowList in Cells)
                {
                    if (rowList == null)
                    {
                        continue;
                    }

                    foreach (var cell in rowList)
                    {
                        if (cell != null && cell.HasAnyCellSource())
                        {
                            return true;
                        }
                    }
                }
            }

            if (Tabs != null)
            {
                foreach (var tab in Tabs)
                {
                    if (tab != null && tab.HasAnyCellSource())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a one-line summary for diagnosing header rendering. The interval and dimension
        /// counts add the plain and collapsible filter types.
        /// </summary>
        public string GetHeaderRenderDiagnostics()
        {
            int sourceCount = 0;
            List<string> sourceFilters = new List<string>();
            CollectSourceDiagnostics(ref sourceCount, sourceFilters);

            int intervalApplied = GetFilters(typeof(IntervalTimeDataSourceFilterViewModel)).Count
                                + GetFilters(typeof(CollapsibleIntervalTimeFilterViewModel)).Count;
            int dimensionApplied = GetFilters(typeof(DimensionFilterViewModel)).Count
                                + GetFilters(typeof(CollapsibleDimensionFilterViewModel)).Count;

            return String.Format("Tab={0} CellContent={1} SourceCount={2} AppliedFilterTypes=[{3}] IntervalFilters={4} DimensionFilters={5} PrintingAddDataTimespan={6} PrintingAddDataSummary={7}",
                TabName,
                CellContent != null,
                sourceCount,
                String.Join(",", sourceFilters),
                intervalApplied,
                dimensionApplied,
                _addDataTimespan,
                _addDataFilterSummary);
        }
        #endregion
    }
}
