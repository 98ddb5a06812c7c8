// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): RadWindow and its alert and confirm
// dialogs, shown here as plain WPF windows and message boxes.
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

    public class RadWindow : Window
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(RadWindow), new PropertyMetadata(null, (d, e) => ((Window)d).Title = Convert.ToString(e.NewValue)));

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }

        public new event EventHandler<WindowClosedEventArgs> Closed;

        public bool IsActiveWindow { get { return IsActive; } }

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
