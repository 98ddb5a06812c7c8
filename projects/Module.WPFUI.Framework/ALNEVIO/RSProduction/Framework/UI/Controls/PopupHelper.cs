/*
 * Gives a Popup an attached StaysOpen flag that, when false, closes the popup on a left click
 * outside its content. The first time the flag takes effect, the popup's child is moved into a new
 * wrapper Canvas above a transparent blocker Canvas, and the popup's offsets move onto the
 * content. While the popup is open, each layout pass sizes the blocker to the main window and maps
 * it back into window space so it covers the window. Later changes of the flag only toggle whether
 * the blocker takes hits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
public class PopupHelper
{
    /// <summary>
    /// The default is true, and WPF runs StaysOpenChanged only when the effective value changes, so
    /// a popup gets its blocker only once StaysOpen is set to false.
    /// </summary>
    public static readonly DependencyProperty StaysOpenProperty =
       DependencyProperty.RegisterAttached(
          "StaysOpen", typeof(bool), typeof(PopupHelper), new PropertyMetadata(true, StaysOpenChanged));

    public static bool GetStaysOpen(DependencyObject obj)
    {
        return (bool)obj.GetValue(StaysOpenProperty);
    }

    public static void SetStaysOpen(DependencyObject obj, bool value)
    {
        obj.SetValue(StaysOpenProperty, value);
    }

    private static void StaysOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var popup = d as Popup;
        if (popup == null) return;
        // Without a child there is nothing to rearrange yet, so the work waits for Loaded.
        if (popup.Child == null)
        {
            popup.Loaded += PopOnLoaded;
        }
        else
        {
            UpdateStaysOpen(popup, (bool)e.NewValue);
        }
    }

    private static void PopOnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
        var popup = sender as Popup;
        if (popup == null) return;
        // Unhooks itself so it runs once, and reads the current value, which may have changed
        // while it waited.
        popup.Loaded -= PopOnLoaded;
        UpdateStaysOpen(popup, (bool)popup.GetValue(StaysOpenProperty));
    }

    private static void UpdateStaysOpen(Popup popup, bool stayOpen)
    {
        var blocker = GetBlocker(popup);
        if (blocker == null)
        {
            SetBlockerLayer(popup);
            blocker = GetBlocker(popup);
        }

        // With StaysOpen false the blocker takes clicks and closes the popup; with true, clicks
        // pass through it.
        blocker.IsHitTestVisible = !stayOpen;
    }

    private static Canvas GetBlocker(Popup pop)
    {
        var child = pop.Child as FrameworkElement;
        if (VisualTreeHelper.GetChildrenCount(child) == 0)
            return null;
        // After SetBlockerLayer, popup.Child is the wrapper and its first visual child is the
        // blocker; the tag check tells it apart from ordinary content.
        var wrapper = VisualTreeHelper.GetChild(child, 0) as FrameworkElement;
        Canvas blocker;
        return ((blocker = wrapper as Canvas) != null && wrapper.Tag != null && wrapper.Tag.ToString() == "ElementPopupBlocker") ? blocker : null;
    }

    private static void SetBlockerLayer(Popup popup)
    {
        var popupContent = popup.Child as FrameworkElement;
        if (popupContent == null)
            return;

        // Outside rectangle for eating click
        var blocker = new Canvas
        {
            Background = new SolidColorBrush(Colors.Transparent),
            Tag = "ElementPopupBlocker"
        };
        blocker.MouseLeftButtonDown += (a, b) => { popup.IsOpen = false; };

        // Wrapper canvas to render blocker and element into Popup
        var wrapper = new Canvas();
        // The blocker is added first, so it is drawn beneath the content and only clicks outside
        // the content reach it.
        popup.Child = wrapper;
        wrapper.Children.Add(blocker);
        wrapper.Children.Add(popupContent);

        // Move the popup position to the popupContent
        popupContent.HorizontalAlignment = HorizontalAlignment.Left;
        popupContent.VerticalAlignment = VerticalAlignment.Top;
        Canvas.SetLeft(popupContent, popup.HorizontalOffset);
        Canvas.SetTop(popupContent, popup.VerticalOffset);
        // Example: HorizontalOffset 20 becomes Canvas.Left 20 on the content and 0 on the popup,
        // keeping the content where it was.
        popup.HorizontalOffset = 0;
        popup.VerticalOffset = 0;

        // Hook in to the layout updated event
        popup.LayoutUpdated += (a, b) => { Arrange(popup); };
    }

    private static void Arrange(Popup popup)
    {
        if (!popup.IsOpen)
            return;

        // Resizing the blocker canvas and content
        var placementTargetWindow = popup.Child;
        if (placementTargetWindow == null)
            return;

        // Relies on the layout built by SetBlockerLayer: blocker at index 0, content at index 1.
        var blocker = VisualTreeHelper.GetChild(placementTargetWindow, 0) as Canvas;
        var content = VisualTreeHelper.GetChild(placementTargetWindow, 1) as FrameworkElement;
        if (blocker == null || content == null)
            return;

        // Get size of window where popup opens
        var windowWidth = Application.Current.MainWindow.ActualWidth;
        var windowHeight = Application.Current.MainWindow.ActualHeight;
        if (windowHeight < 50 || windowWidth < 50)
            return;

        // Calculate the correct transform matrix to transform back from erroneously transformed coordinate space.
        var tform = popup.TransformToVisual(Application.Current.MainWindow);
        var pt00 = new Point(0, 0);
        var pt10 = new Point(1, 0);
        var pt01 = new Point(0, 1);
        var XOrigin = tform.Transform(pt00);
        var XX = tform.Transform(pt10);
        var XY = tform.Transform(pt01);

        var m = Matrix.Identity;
        m.M11 = XX.X - XOrigin.X;
        m.M12 = XX.Y - XOrigin.Y;
        m.M21 = XY.X - XOrigin.X;
        m.M22 = XY.Y - XOrigin.Y;
        m.OffsetX = XOrigin.X;
        m.OffsetY = XOrigin.Y;

        var matrixdeterminant = (m.M11 * m.M22) - (m.M12 * m.M21);
        // Matrix is a struct, so transform keeps the forward values while m is overwritten with
        // the inverse.
        var transform = m;
        m.M11 = transform.M22 / matrixdeterminant;
        m.M12 = -1 * transform.M12 / matrixdeterminant;
        m.M21 = -1 * transform.M21 / matrixdeterminant;
        m.M22 = transform.M11 / matrixdeterminant;
        // Example: a pure shift of (100, 50) gives determinant 1 and inverse offsets (50·0 −
        // 100·1, 100·0 − 50·1) = (−100, −50), putting the blocker's origin at the window's
        // top-left.
        m.OffsetX = ((transform.OffsetY * transform.M21) - (transform.OffsetX * transform.M22)) / matrixdeterminant;
        m.OffsetY = ((transform.OffsetX * transform.M12) - (transform.OffsetY * transform.M11)) / matrixdeterminant;

        // Resize and transform the popup canvases.
        blocker.Width = windowWidth;
        blocker.Height = windowHeight;
        blocker.RenderTransform = new MatrixTransform { Matrix = m };
    }
}
}
