/*
 * Makes the attached ScrollViewer follow the vertical scroll position of a source ScrollViewer.
 * When Source changes on a behavior instance, the handler moves from the old source to the new one
 * and syncs at once. After that, each ScrollChanged on the source scrolls the target to the
 * source's VerticalOffset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ALNEVIO.RSProduction.Framework.UI.Behaviors
{
    public class SynchronizeVerticalOffsetBehavior : Behavior<ScrollViewer>
    {
        /// <summary>
        /// Declared with type object, but GetSource casts the stored value to ScrollViewer.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached("Source", typeof(object), typeof(SynchronizeVerticalOffsetBehavior), new PropertyMetadata(SourceChangedCallBack));

        public static ScrollViewer GetSource(DependencyObject obj)
        {
            return (ScrollViewer)obj.GetValue(SourceProperty);
        }

        public static void SetSource(DependencyObject obj, ScrollViewer value)
        {
            obj.SetValue(SourceProperty, value);
        }

        private static void SourceChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as SynchronizeVerticalOffsetBehavior;
            // Acts only when the property is set on a behavior instance; a value set on any other
            // object subscribes nothing.
            if (behavior != null)
            {
                var oldScrollViewer = e.OldValue as ScrollViewer;
                var newScrollViewer = e.NewValue as ScrollViewer;
                // Without this step, a replaced source would keep moving this target.
                if (oldScrollViewer != null)
                {
                    // remove handler for oldScrollViewer    Änderung des Quell-ScrollViewers
                    oldScrollViewer.ScrollChanged -= behavior.SourceScrollViewer_ViewChanged;
                }
                if (newScrollViewer != null)
                {
                    // add handler for newScrollViewer    Neuer Quell-ScrollViewer
                    newScrollViewer.ScrollChanged += behavior.SourceScrollViewer_ViewChanged;

                    // update new target View
                    behavior.UpdateTargetViewAccordingToSource(newScrollViewer);  // initialisierung des Targets
                }
            }
        }

        private void SourceScrollViewer_ViewChanged(object sender, ScrollChangedEventArgs e)
        {
            var sourceScrollViewer = sender as ScrollViewer;
            UpdateTargetViewAccordingToSource(sourceScrollViewer);  // Reaktion auf Änderung -> Target anpassen
        }

        private void UpdateTargetViewAccordingToSource(ScrollViewer sourceScrollViewer)
        {
            if (sourceScrollViewer != null)
            {
                if (AssociatedObject != null)
                {
                    // Only the vertical offset is copied, and the target's horizontal position is
                    // left alone. A source at offset 240 asks the target to scroll to 240.
                    AssociatedObject.ScrollToVerticalOffset(sourceScrollViewer.VerticalOffset);
                }
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Reads Source from the ScrollViewer itself rather than from the behavior, and syncs
            // once; no event is subscribed here.
            var source = GetSource(AssociatedObject);
            UpdateTargetViewAccordingToSource(source);
        }
    }
}
