// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): RadWindow and its alert and confirm
// dialogs, shown here as plain WPF windows and message boxes; the animation switch and the parent
// look-up.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class WindowClosedEventArgs : EventArgs
    {
        public bool? DialogResult { get; set; }
        public string PromptResult { get; set; }
    }

    public class DialogParameters
    {
        public object Content { get; set; }
        public object Header { get; set; }
        public object OkButtonContent { get; set; }
        public object CancelButtonContent { get; set; }
        public Window Owner { get; set; }
        public EventHandler<WindowClosedEventArgs> Closed { get; set; }
    }

    /// <summary>The content of a confirmation window: the text or control it shows.</summary>
    public class RadConfirm : ContentControl { }

    public class RadWindow : Window
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(RadWindow), new PropertyMetadata(null, (d, e) => ((Window)d).Title = Convert.ToString(e.NewValue)));

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }

        public new event EventHandler<WindowClosedEventArgs> Closed;

        public bool IsActiveWindow { get { return IsActive; } }

        /// <summary>The tabs a tabbed window shows.</summary>
        public System.Collections.IEnumerable ItemsSource { get; set; }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            var handler = Closed;
            if (handler != null) handler(this, new WindowClosedEventArgs { DialogResult = closedResult });
        }

        private bool? closedResult;

        /// <summary>Closes the window with the given result, reported to Closed.</summary>
        public void Close(bool? dialogResult)
        {
            closedResult = dialogResult;
            Close();
        }

        /// <summary>The window that owns this one; a control stands for the window it is in.</summary>
        public new ContentControl Owner
        {
            get { return base.Owner; }
            set { base.Owner = value as Window ?? (value == null ? null : GetWindow(value)); }
        }

        private object icon;

        /// <summary>An image source, or an Image control whose source the window shows.</summary>
        public new object Icon
        {
            get { return icon; }
            set { icon = value; base.Icon = value as System.Windows.Media.ImageSource ?? (value as Image)?.Source; }
        }

        public bool CanClose { get; set; } = true;

        public bool IsTopmost { get { return Topmost; } set { Topmost = value; } }

        public void BringToFront()
        {
            Activate();
        }

        public static void Alert(object content)
        {
            Alert(new DialogParameters { Content = content });
        }

        public static void Alert(DialogParameters parameters)
        {
            MessageBox.Show(Convert.ToString(parameters.Content), Convert.ToString(parameters.Header ?? ""), MessageBoxButton.OK);
            Report(parameters, true);
        }

        public static void Confirm(object content, EventHandler<WindowClosedEventArgs> closed)
        {
            Confirm(new DialogParameters { Content = content, Closed = closed });
        }

        /// <summary>Asks OK/Cancel; Closed gets true for OK and false for Cancel.</summary>
        public static void Confirm(DialogParameters parameters)
        {
            var answer = MessageBox.Show(Convert.ToString(parameters.Content), Convert.ToString(parameters.Header ?? ""), MessageBoxButton.OKCancel);
            Report(parameters, answer == MessageBoxResult.OK);
        }

        private static void Report(DialogParameters parameters, bool? result)
        {
            if (parameters.Closed != null) parameters.Closed(null, new WindowClosedEventArgs { DialogResult = result });
        }
    }

    public class RadTabbedWindow : RadWindow { }

    public static class AnimationManager
    {
        public static readonly DependencyProperty IsAnimationEnabledProperty =
            DependencyProperty.RegisterAttached("IsAnimationEnabled", typeof(bool), typeof(AnimationManager), new PropertyMetadata(true));

        public static void SetIsAnimationEnabled(DependencyObject element, bool value) { element.SetValue(IsAnimationEnabledProperty, value); }
        public static bool GetIsAnimationEnabled(DependencyObject element) { return (bool)element.GetValue(IsAnimationEnabledProperty); }
    }

    public static class ParentOfTypeExtensions
    {
        /// <summary>The nearest element of the type above this one, through visual and logical parents; null if none.</summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = element == null ? null : Up(element);
            while (parent != null && !(parent is T))
                parent = Up(parent);
            return parent as T;
        }

        private static DependencyObject Up(DependencyObject element)
        {
            return (element is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
        }
    }

    public enum AlertScreenPosition { TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight }

    public class RadDesktopAlert : ContentControl
    {
        public object Header { get; set; }
        /// <summary>Milliseconds the alert stays up.</summary>
        public int ShowDuration { get; set; }
        public object Icon { get; set; }
        public double IconColumnWidth { get; set; }
        public System.Windows.Input.ICommand Command { get; set; }
        public event EventHandler<Telerik.Windows.RadRoutedEventArgs> Click;
    }

    /// <summary>Keeps the alerts that are shown until they are closed.</summary>
    public class RadDesktopAlertManager
    {
        private readonly System.Collections.Generic.List<RadDesktopAlert> alerts = new System.Collections.Generic.List<RadDesktopAlert>();

        public System.Collections.Generic.IEnumerable<RadDesktopAlert> GetAllAlerts() { return alerts.ToArray(); }
        public RadDesktopAlertManager() { }
        /// <summary>Alerts placed at a screen corner, moved by the offset, this far apart (no screen here).</summary>
        public RadDesktopAlertManager(AlertScreenPosition position, System.Windows.Point offset, int alertsDistance) { }

        public void ShowAlert(RadDesktopAlert alert) { alerts.Add(alert); }
        public void ShowAlert(RadDesktopAlert alert, bool useAnimation) { ShowAlert(alert); }
        public void CloseAlert(RadDesktopAlert alert) { alerts.Remove(alert); }
        public void CloseAllAlerts() { alerts.Clear(); }
    }
}
