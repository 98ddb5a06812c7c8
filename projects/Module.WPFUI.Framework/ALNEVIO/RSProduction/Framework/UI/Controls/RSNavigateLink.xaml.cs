/*
 * Implements a clickable navigation link that either runs a bound command or raises a bubbling
 * routed navigation event carrying its dependency-property values. The mouse-up, open and
 * open-in-new-window handlers all lead into Open, which reads Item, URLType, CommandParameter and
 * PageName and chooses between the command and the event from Command and CommandOverride. A
 * separate opacity mechanism dims the control through OpacityToggle and brings it back to full
 * opacity while the pointer is over it. Change notifications for the plain properties go through
 * NotifyPropertyChanged, which Invoke runs on the application dispatcher.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSNavigateLink : UserControl, INotifyPropertyChanged
    {
        public RSNavigateLink()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bubble routing lets any ancestor element handle navigation from a nested link, and
        /// handlers receive a NavigateEventArgs instance.
        /// </summary>
        public static readonly RoutedEvent NavigateEvent = 
        EventManager.RegisterRoutedEvent("NavigateEvent", 
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSNavigateLink));

        public static readonly DependencyProperty ItemProperty =
            DependencyProperty.Register("Item", 
            typeof(object), typeof(RSNavigateLink), new PropertyMetadata(null));

        public object Item
        {
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        public static readonly DependencyProperty PageNameProperty =
            DependencyProperty.Register("PageName",
            typeof(object), typeof(RSNavigateLink), new PropertyMetadata(null));

        public object PageName
        {
            get { return GetValue(PageNameProperty); }
            set { SetValue(PageNameProperty, value); }
        }

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon",
            typeof(object), typeof(RSNavigateLink), new PropertyMetadata(null));

        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Defaults to 1 when unset and is copied unchanged into the event args, where it is stored
        /// as object.
        /// </summary>
        public static readonly DependencyProperty URLTypeProperty =
            DependencyProperty.Register("URLType",
            typeof(int), typeof(RSNavigateLink), new PropertyMetadata(1));

        public int URLType
        {
            get { return (int)GetValue(URLTypeProperty); }
            set { SetValue(URLTypeProperty, value); }
        }

        /// <summary>
        /// Defaults to true, which makes a bound Command replace the navigation event instead of
        /// running alongside it.
        /// </summary>
        public static readonly DependencyProperty CommandOverrideProperty =
            DependencyProperty.Register("CommandOverride",
            typeof(bool), typeof(RSNavigateLink), new PropertyMetadata(true));

        public bool CommandOverride
        {
            get {
                // If reading the value throws, the getter falls back to true, which matches the
                // registered default.
                try
                {
                    return (bool)GetValue(CommandOverrideProperty);
                } 
                catch
                {
                    return true;
                }
            }
            set { SetValue(CommandOverrideProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command",
            typeof(ICommand), typeof(RSNavigateLink), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter",
            typeof(object), typeof(RSNavigateLink), new PropertyMetadata(null));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// A value of 1.0 means fully opaque, and any value below 1 turns on the hover highlight.
        /// </summary>
        private double opacityToggle = 1.0;
        public double OpacityToggle
        {
            get { return opacityToggle;}
            set
            {
                // A new value is written to ContentOpacity, which raises its own notification, and
                // to the control's Opacity. An equal value is ignored, so no repeat notification
                // is sent.
                if (opacityToggle != value)
                {
                    opacityToggle = value;
                    ContentOpacity = opacityToggle;
                    this.Opacity = opacityToggle;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged()
        {
        }
        /// <summary>
        /// Nothing is raised when no listener is attached, and the OnNotifyPropertyChanged hook
        /// runs only after an actual raise.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {

                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                OnNotifyPropertyChanged();
            }
        }

        private void txtContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Open();
        }

        /// <summary>
        /// Reads the properties once so the command and the event see the same values. If Command
        /// is set and CommandOverride is false, the command runs and then the event is raised. If
        /// Command is set and CommandOverride is true, only the command runs. If Command is null,
        /// only the event is raised, whatever the override says. newWindow reaches only the event
        /// args and is never passed to the command.
        /// </summary>
        private void Open(bool newWindow = false)
        {
            var item = Item;
            var urlType = URLType;
            var commandParameter = CommandParameter;
            var pageName = PageName;

            if (Command != null && !CommandOverride)
            {
                Command.Execute(commandParameter);

                RaiseEvent(new NavigateEventArgs(NavigateEvent, this) { Item = item, URLType = urlType, Parameters = commandParameter, PageName = pageName, NewWindow = newWindow });

                return;
            }


            if (Command != null)
            {
                Command.Execute(commandParameter);
            }
            else
            {
                RaiseEvent(new NavigateEventArgs(NavigateEvent, this) { Item = item, URLType = urlType, Parameters = commandParameter, PageName = pageName, NewWindow = newWindow });
            }


        }

        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            // Acts only while dimmed. With OpacityToggle at 0.5, the control goes to 1 on enter
            // and back to 0.5 on leave. At 1, neither handler changes anything.
            if (OpacityToggle < 1)
            {
                this.Opacity = 1;

                this.Invoke(() => NotifyPropertyChanged("Opacity"));
            }
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            if(OpacityToggle < 1)
            {
                this.Opacity = OpacityToggle;

                this.Invoke(() => NotifyPropertyChanged("Opacity"));
            }
        }


        /// <summary>
        /// Runs the action inline when already on the application dispatcher thread. Otherwise it
        /// queues the action asynchronously, so the caller may return before it runs.
        /// </summary>
        public void Invoke(Action action)
        {
            if (Application.Current.Dispatcher.CheckAccess())

                action();

            else

                Application.Current.Dispatcher.BeginInvoke(action);
        }

        private double contentOpacity = 1.0;
        public double ContentOpacity
        {
            get { return contentOpacity; }
            set
            {
                // Equal values are skipped, so setting OpacityToggle to its current value raises
                // no ContentOpacity notification.
                if (contentOpacity != value)
                {
                    contentOpacity = value;
                    this.Invoke(() => {this.NotifyPropertyChanged("ContentOpacity"); });
                }
            }
        }

        private void OpenInNewWindow_Click(object sender, RoutedEventArgs e)
        {
            Open(true);
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            Open();
        }
    }

    /// <summary>
    /// Payload of NavigateEvent, whose properties mirror the link's values at click time. NewWindow
    /// is true only when the event comes from the open-in-new-window handler.
    /// </summary>
    public class NavigateEventArgs : Telerik.Windows.RadRoutedEventArgs
    {
        public NavigateEventArgs() : base() { }

        public NavigateEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }

        public object Item { get; set; }
        public object URLType { get; set; }
        public object Parameters { get; set; }
        public object PageName { get; set; }
        public bool NewWindow { get; set; }
    }
}
