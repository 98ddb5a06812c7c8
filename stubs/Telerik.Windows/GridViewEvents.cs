// Stand-in for Telerik UI for WPF: the grid's column order, grouping, sorting and filtering
// events and their arguments, as the report's grid filter listens to them (the stand-in grid
// never reorders, groups, sorts or filters by itself, so it does not raise them).
using System;

namespace Telerik.Windows.Controls
{
    public class GridViewColumnEventArgs : EventArgs
    {
        public GridViewColumn Column { get; set; }
    }

    public class GridViewGroupedEventArgs : EventArgs { }

    public class GridViewSortedEventArgs : EventArgs
    {
        public GridViewColumn Column { get; set; }
    }

    public partial class RadGridView
    {
        public event EventHandler<GridViewColumnEventArgs> ColumnDisplayIndexChanged;
        public event EventHandler<GridViewGroupedEventArgs> Grouped;
        public event EventHandler<GridViewSortedEventArgs> Sorted;
        public event EventHandler<GridView.GridViewFilteredEventArgs> Filtered;
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewFilteredEventArgs : EventArgs { }
}
