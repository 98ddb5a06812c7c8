/*
 * An items control that lays its items out in a UniformGrid. The column count follows the
 * available width, with one column per BreakWidth pixels, and is kept between one and the item
 * count. The grid is taken from its own SizeChanged event. After that, changes to the item
 * collection recompute the columns against the current width.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;

namespace ALNEVIO.RSProduction.Framework.UI.Controls {
	public partial class ResponsiveGrid : ItemsControl {
		/// <summary>
		/// Stays null until the grid first raises SizeChanged, so earlier item changes do not
		/// resize anything.
		/// </summary>
		private UniformGrid grid;

		public static readonly DependencyProperty BreakWidthProperty = DependencyProperty.Register("BreakWidth", typeof(int), typeof(ResponsiveGrid), new PropertyMetadata(0));
		public ResponsiveGrid() {
			InitializeComponent();
		}
		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e) {
			base.OnItemsChanged(e);
			updateGrid();
		}
		private void updateGrid() {
			if (grid != null) {
				UniformGrid_SizeChanged_1(grid, null);
			}

		}

		/// <summary>
		/// Example: width 950 and BreakWidth 300 give floor(3.17) = 3 columns; with only 2 items
		/// this becomes 2. With no items the count is first raised to 1 and then lowered to 0.
		/// </summary>
		private void UniformGrid_SizeChanged_1(object sender, SizeChangedEventArgs e) {
			grid = sender as UniformGrid;
			var distinctColumns = (int)Math.Floor(grid.ActualWidth / BreakWidth);
			if (distinctColumns < 1) distinctColumns = 1;
			if (distinctColumns > Items.Count) {
				distinctColumns = Items.Count;
			}
			grid.Columns = distinctColumns;
		}

		public int BreakWidth {
			get { return (int)GetValue(BreakWidthProperty); }
			set { SetValue(BreakWidthProperty, value); }
		}
	}
}
