/*
 * Code-behind for a report editor built on a diagram control. It passes user gestures on `diagram`
 * and on the `typeTree` tree to the `ReportEditorViewModel` held in `DataContext`. Items dragged
 * from the tree are added as filter items at the drop point. Shape clicks are hit-tested to select
 * the topmost filter, and with Alt held they connect the current selection to the clicked filter.
 * Mouse moves, the `mouseDown` flag and the `isDraggingItem` flag together decide whether a shape
 * is being dragged, so that releasing the button can report its new position. Layout items
 * (`LayoutEditorViewModel`) are never moved, deleted or connected, and clicks pass through them.
 */
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report
{
    public partial class ReportEditorView : UserControl, IReportEditorView
    {
        /// <summary>
        /// Pointer position in diagram coordinates: the position in the control plus the viewport
        /// offset. It is refreshed on each mouse move and read when a drop is reported.
        /// </summary>
        private Point mouseDiagramPosition = new Point(0, 0);
        private object lastSingleSelection;
        /// <summary>
        /// True only while the button is down, Ctrl is not held and a non-layout item is selected.
        /// It decides whether releasing the button reports a drop.
        /// </summary>
        private bool isDraggingItem = false;
        /// <summary>
        /// Set by the diagram's preview drag and cleared on left button up or on drop.
        /// </summary>
        private bool mouseDown = false;

        public ReportEditorView()
        {
            InitializeComponent();

            diagram.KeyUp += Diagram_KeyUp;
            // Without `AllowDrop` the diagram receives no drops from the tree.
            diagram.AllowDrop = true;

            // A drag from the tree builds its payload in `OnDragInitialize`, and a drop on the
            // diagram is handled by `OnDiagramDrop`.
            DragDropManager.AddDragInitializeHandler(typeTree, OnDragInitialize);
            DragDropManager.AddDropHandler(diagram, OnDiagramDrop);

            diagram.Loaded += new RoutedEventHandler(diagram_Loaded);
            diagram.Loaded += new RoutedEventHandler(diagram_Loaded);
        }

        private void Diagram_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Same drop report as on left button up, but it does not require `isDraggingItem`.
            mouseDown = false;
            if (diagram.SelectedItem is FilterViewModelBase && !(diagram.SelectedItem is LayoutEditorViewModel))
            {
                (this.DataContext as ReportEditorViewModel).ContentDropped(mouseDiagramPosition, diagram.SelectedItem as FilterViewModelBase);
            }
            isDraggingItem = false;
        }

        private void diagram_Loaded(object sender, RoutedEventArgs e)
        {
            // Only grid layouts are refreshed after the diagram loads.
            if ((this.DataContext is ReportEditorViewModel) && ((this.DataContext as ReportEditorViewModel).CurrentLayout is GridLayoutViewModel))
            {
                // Queued on the dispatcher so the refresh and `PutLayoutInFront` run after this
                // `Loaded` handler returns, not inside it.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    ((this.DataContext as ReportEditorViewModel).CurrentLayout as GridLayoutViewModel).RefreshLayout();

                    (this.DataContext as ReportEditorViewModel).PutLayoutInFront();
                });
            }
        }

        void diagram_MouseMove(object sender, MouseEventArgs e)
        {
            var context = this.DataContext as ReportEditorViewModel;

            if (context != null)
            {
                // Example: a pointer at (100,50) in the control with the viewport at (200,300)
                // gives (300,350).
                mouseDiagramPosition = e.GetPosition(diagram);
                mouseDiagramPosition.X += diagram.Viewport.X;
                mouseDiagramPosition.Y += diagram.Viewport.Y;

                // We are dragging the complete diagram, move the datalayouts with it
                if ((Keyboard.Modifiers & ModifierKeys.Control) != 0 && mouseDown)
                {
                    // We need to move the gridlayout too, but only if we are not in a element other than the layout itself
                    if ((diagram.SelectedItem == null) || (!(diagram.SelectedItem is LayoutEditorViewModel)))
                    {
                        (this.DataContext as ReportEditorViewModel).PutLayoutInFront();
                    }
                    // A Ctrl drag pans the diagram, so the later button release must not report a
                    // shape drop.
                    isDraggingItem = false;
                }
                else if (diagram.SelectedItem != null && mouseDown)
                {
                    // We are dragging a diagram shape
                    if (!(diagram.SelectedItem is LayoutEditorViewModel))
                    {
                        isDraggingItem = true;
                    }
                    else
                    {
                        isDraggingItem = false;
                    }
                }
                else
                {
                    isDraggingItem = false;
                }

                // Runs on every move, pressed or not, so hover feedback follows the pointer.
                context.UpdateMouseOvers(mouseDiagramPosition, isDraggingItem);
            }
        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            // The payload is the `DataContext` of the tree element where the drag began. It is
            // shown through the `ExternDragItem` template.
            args.AllowedEffects = System.Windows.DragDropEffects.All;
            args.Data = ((FrameworkElement)args.OriginalSource).DataContext;
            args.DragVisual = new ContentControl { Content = args.Data, ContentTemplate = this.Resources["ExternDragItem"] as DataTemplate };
        }

        private void OnDiagramDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Marked handled before checking the payload, so no other handler processes this drop.
            e.Handled = true;

            var options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            // Only the first dragged item is used, and a payload that is not a `FilterItem` is
            // ignored. The position passed on has no viewport offset added.
            FilterItem droppedItem = options != null ? options.DraggedItems.FirstOrDefault() as FilterItem : null;

            if (droppedItem != null)
            {
                if (this.DataContext is ReportEditorViewModel)
                {
                    (this.DataContext as ReportEditorViewModel).AddFilterItem(droppedItem, e.GetPosition(diagram));
                }
            }
        }

        private void diagram_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            lastSingleSelection = diagram.SelectedItem;

            // When the selection is cleared, the layout is brought forward again.
            if (lastSingleSelection == null)
            {
                if (this.DataContext is ReportEditorViewModel)
                {
                    (this.DataContext as ReportEditorViewModel).PutLayoutInFront();
                }
            }
        }

        /// <summary>
        /// Called for each visual under the point, from the top down. It stops at the first visual
        /// whose `DataContext` is a filter.
        /// </summary>
        public HitTestResultBehavior getFilterItemCallback(HitTestResult result)
        {
            if (result.VisualHit is FrameworkElement)
            {
                if ((result.VisualHit as FrameworkElement).DataContext is LayoutEditorViewModel)
                {
                    // Layout visuals are skipped so a click reaches the filter beneath the layout.
                    return HitTestResultBehavior.Continue;
                }
                else if ((result.VisualHit as FrameworkElement).DataContext is FilterViewModelBase)
                {
                    FilterViewModelBase clickedItem = (result.VisualHit as FrameworkElement).DataContext as FilterViewModelBase;
                    ReportEditorViewModel context = this.DataContext as ReportEditorViewModel;

                    // if the selected item is a FilterViewmodelBase and the user is pressing Alt then make a connection
                    if (!ReferenceEquals(diagram.SelectedItem, clickedItem) && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                    {
                        if (diagram.SelectedItem is FilterViewModelBase && context != null)
                        {
                            FilterViewModelBase selectedItem = diagram.SelectedItem as FilterViewModelBase;
                            context.AddConnection(selectedItem, clickedItem);
                        }
                    }

                    // The clicked filter becomes the selection and is raised above the others.
                    diagram.SelectedItem = clickedItem;
                    (this.DataContext as ReportEditorViewModel).BringToFront(clickedItem);
                    return HitTestResultBehavior.Stop;
                }
            }
            // Visuals that are not `FrameworkElement`s, or that carry another `DataContext`, let
            // the hit test continue downward.
            return HitTestResultBehavior.Continue;
        }

        private void Diagram_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete only acts when something is selected. Then every selected item is handled,
            // not just the primary one.
            if (diagram.SelectedItem != null && e.Key == Key.Delete)
            {
                // A copy of the selection is taken so that removing items does not change the
                // collection being enumerated.
                foreach (var item in diagram.SelectedItems.ToList())
                {
                    if (item is FilterViewModelBase && !(item is LayoutEditorViewModel))
                    {
                        (this.DataContext as ReportEditorViewModel).RemoveFilter(item as FilterViewModelBase);
                    }
                    // remove connections
                    else if (item is FilterConnection)
                    {
                        (this.DataContext as ReportEditorViewModel).RemoveConnection(item as FilterConnection);
                    }
                }
            }
        }

        /// <summary>
        /// Gets called when clicking on a shape inside the diagram control
        /// </summary>
        private void diagram_ShapeClicked(object sender, ShapeRoutedEventArgs e)
        {
            // Get the current mouse position and hit test the items under the mouse
            Point position = Mouse.GetPosition(diagram);
            // The clicked shape is found again by hit testing, so that `getFilterItemCallback`
            // picks the topmost filter, skipping layouts.
            VisualTreeHelper.HitTest(diagram, null, getFilterItemCallback, new PointHitTestParameters(position));
        }

        private void diagram_PreviewDrag(object sender, DragRoutedEventArgs e)
        {
            // Marks the button as held for the dragging logic in mouse move.
            mouseDown = true;
        }

        private void diagram_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mouseDown = false;

            // A drop is reported only if mouse move saw a real shape drag, with a filter that is
            // not a layout selected.
            if (isDraggingItem && diagram.SelectedItem is FilterViewModelBase && !(diagram.SelectedItem is LayoutEditorViewModel))
            {
                (this.DataContext as ReportEditorViewModel).ContentDropped(mouseDiagramPosition, diagram.SelectedItem as FilterViewModelBase);
            }
            // Reset so the next press starts without a drag in progress.
            isDraggingItem = false;
        }
    }
}
