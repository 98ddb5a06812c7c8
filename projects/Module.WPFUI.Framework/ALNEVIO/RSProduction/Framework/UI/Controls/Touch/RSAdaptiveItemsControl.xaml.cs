using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Deedle;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
	/// <summary>
	/// Interaction logic for RSAdaptiveItemsControl.xaml
	/// </summary>
	public partial class RSAdaptiveItemsControl
	{
        #region DependencyProperties

        /// <summary>
        /// Defaults to WrapPanel; PanelTypeChanged applies only types deriving from Panel and
        /// ignores any other.
        /// </summary>
        public static readonly DependencyProperty PanelTypeProperty = DependencyProperty.Register("PanelType", typeof(Type), typeof(RSAdaptiveItemsControl), new PropertyMetadata(typeof(WrapPanel), PanelTypeChanged));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(RSAdaptiveItemsControl), new PropertyMetadata(ItemTemplateChanged));

        public static readonly DependencyProperty MaxItemTemplateWidthProperty = DependencyProperty.Register("MaxItemTemplateWidth", typeof(double), typeof(RSAdaptiveItemsControl), new UIPropertyMetadata(1000.0));
        /// <summary>
        /// Changing MaxItemTemplateHeight recalculates the element size; MaxItemTemplateWidth is
        /// used only at the next recalculation.
        /// </summary>
        public static readonly DependencyProperty MaxItemTemplateHeightProperty = DependencyProperty.Register("MaxItemTemplateHeight", typeof(double), typeof(RSAdaptiveItemsControl), new UIPropertyMetadata(1000.0, HeightChanged));

        public static readonly DependencyProperty PagerVisibleProperty = DependencyProperty.Register("PagerVisible", typeof(Visibility), typeof(RSAdaptiveItemsControl), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Starts at 1 and is only ever overwritten with counts above zero.
        /// </summary>
        public static readonly DependencyProperty ItemCapacityProperty = DependencyProperty.Register("ItemCapacity", typeof(int), typeof(RSAdaptiveItemsControl), new PropertyMetadata(1));

        public static readonly DependencyProperty PagerDirectionProperty = DependencyProperty.Register("PagerDirection", typeof(Direction), typeof(RSAdaptiveItemsControl), new PropertyMetadata(Direction.Forward));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RSAdaptiveItemsControl), new PropertyMetadata(null));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RSAdaptiveItemsControl), new PropertyMetadata(Orientation.Vertical, OrientationChanged));

        public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register("SortDirection", typeof(ListSortDirection), typeof(RSAdaptiveItemsControl), new PropertyMetadata(ListSortDirection.Ascending));
        public static readonly DependencyProperty SortPropertyNameProperty = DependencyProperty.Register("SortPropertyName", typeof(string), typeof(RSAdaptiveItemsControl), new PropertyMetadata(""));

        #endregion

        /// <summary>
        /// Size of one item, margins included, used to work out ItemCapacity; empty until first
        /// calculated.
        /// </summary>
        private Size elementSize;

        public RSAdaptiveItemsControl()
        {
            InitializeComponent();
        }

        public Type PanelType
        {
            get { return (Type)GetValue(PanelTypeProperty); }
            set { SetValue(PanelTypeProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public double MaxItemTemplateWidth
        {
            get { return (double)GetValue(MaxItemTemplateWidthProperty); }
            set { SetValue(MaxItemTemplateWidthProperty, value); }
        }

        public double MaxItemTemplateHeight
        {
            get { return (double)GetValue(MaxItemTemplateHeightProperty); }
            set { SetValue(MaxItemTemplateHeightProperty, value); }
        }

        public Visibility PagerVisible
        {
            get { return (Visibility)GetValue(PagerVisibleProperty); }
            set { SetValue(PagerVisibleProperty, value); }
        }

        public int ItemCapacity
        {
            get { return (int)GetValue(ItemCapacityProperty); }
            set { SetValue(ItemCapacityProperty, value); }
        }

        public Direction PagerDirection
        {
            get { return (Direction)GetValue(PagerDirectionProperty); }
            set { SetValue(PagerDirectionProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public ListSortDirection SortDirection
        {
            get { return (ListSortDirection)GetValue(SortDirectionProperty); }
            set { SetValue(SortDirectionProperty, value); }
        }

        public string SortPropertyName
        {
            get { return (string)GetValue(SortPropertyNameProperty); }
            set { SetValue(SortPropertyNameProperty, value); }
        }

        private static void HeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RSAdaptiveItemsControl control = d as RSAdaptiveItemsControl;

            // If max height have changed, then we need to recalculate element size for next
            // LayoutUpdated notification from "ItemsControl"
            control.RecalculateElementSize();
        }

        private static void OrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RSAdaptiveItemsControl control = d as RSAdaptiveItemsControl;

            // When panel orientation have changed, we need to set the items panel again
            control.SetItemsPanel(control.PanelType);
        }

        private static void ItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RSAdaptiveItemsControl control = d as RSAdaptiveItemsControl;

            // If item template has changed. We need to calculate the element size again when we get another LayoutUpdated notification from "ItemControl"
            control.RecalculateElementSize();
        }

        // Calculates element size from the first generated container, or else from the item template measured within MaxItemTemplateWidth and MaxItemTemplateHeight
        private void RecalculateElementSize()
        {
            // Every item is assumed to be the size of the first generated container.
            FrameworkElement container = ItemsControl.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
            if (container != null)
            {
                elementSize = new Size(container.ActualWidth, container.ActualHeight);
                return;
            }

            // If we get here then there are still not any elements in the "ItemControl"
            if (ItemTemplate == null)
                return;

            // Create the elements
            FrameworkElement control = ItemTemplate.LoadContent() as FrameworkElement;

            // The control needs to measured and arranged by a panel, otherwise the Actual properties won't appear to have the correct values
            WrapPanel dummyPanel = new WrapPanel();
            dummyPanel.Children.Add(control);
            dummyPanel.Measure(new Size(MaxItemTemplateWidth, MaxItemTemplateHeight));
            dummyPanel.Arrange(new Rect(0.0, 0.0, MaxItemTemplateWidth, MaxItemTemplateHeight));

            // When measured like above, we can calculate the needed height and width of the control by using the Control.ActualSize
            double newHeight = control.ActualHeight + control.Margin.Top + control.Margin.Bottom;
            // ActualWidth and ActualHeight exclude the margin, so it is added so that items sit
            // side by side with their spacing.
            double newWidth = control.ActualWidth + control.Margin.Left + control.Margin.Right;
            elementSize = new Size(newWidth, newHeight);
        }

        private static void PanelTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Type NewType = e.NewValue as Type;

            if (typeof(Panel).IsAssignableFrom(NewType))
                (d as RSAdaptiveItemsControl).SetItemsPanel(NewType);
        }

        private void SetItemsPanel(Type type)
        {
            // Use FrameworkElementFactory to create an instance of a WrapPanel or StackPanel. Then use ItemsPanelTemplate to make the new panel the items host
            FrameworkElementFactory panelFactory = new FrameworkElementFactory(type);
            // IsItemsHost makes the generated panel host the ItemsControl's items. WrapPanel
            // shares StackPanel's Orientation property, so this one setter serves either panel.
            panelFactory.SetValue(Panel.IsItemsHostProperty, true);
            panelFactory.SetValue(StackPanel.OrientationProperty, Orientation);
            // A new template rebuilds the panel, which is why an orientation change calls this
            // method.
            ItemsControl.ItemsPanel = new ItemsPanelTemplate() { VisualTree = panelFactory };
        }

        // Recalculate the number of elements on the current "page" if the "ItemControl"'s Height and/or Width have changed
        private void ItemsControl_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires after every layout pass, so capacity follows any resize of the
            // items area.
            RecalculateItemCapacity(new Size(ItemsControl.ActualWidth, ItemsControl.ActualHeight));
        }

        // Recalculates the number of items on the current "page" depending on the panel and its orientation and the size in which the elements will fit into
        private void RecalculateItemCapacity(Size sizeToFitElementsInto)
        {
            // If we can't currently know the size, calculate it now.
            if (elementSize.Height <= 0.0 && elementSize.Width <= 0.0)
                RecalculateElementSize();
            
            // For example, an 800 by 600 area and 250 by 180 items give 3 across and 3 down.
            int widthElementCount = (int)Math.Floor(sizeToFitElementsInto.Width / elementSize.Width);
            int heightElementCount = (int)Math.Floor(sizeToFitElementsInto.Height / elementSize.Height);

            if (PanelType == typeof(WrapPanel))
            {
                // Wrapped items fill the grid, so the example gives 9; a result of 0 keeps the
                // previous capacity.
                int elementCount = widthElementCount * heightElementCount;
                if (elementCount > 0)
                    ItemCapacity = elementCount;

                return;
            }

            if (PanelType == typeof(StackPanel))
            {
                // A vertical stack counts rows only, and a horizontal one counts columns only;
                // panel types other than these two leave ItemCapacity unchanged.
                if (Orientation == Orientation.Vertical && heightElementCount > 0)
                    ItemCapacity = heightElementCount;
                else if (widthElementCount > 0)
                    ItemCapacity = widthElementCount;

                return;
            }
        }
	}
}
