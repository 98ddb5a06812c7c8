/*
 * Shows a live summary of one station. A background thread wakes every 3.5 seconds and moves onto
 * the UI thread. There it copies the pulse count, status colour and time since the last event from
 * the bound Station into plain properties, then raises PropertyChanged so bindings redraw. A
 * button handler does the same on demand, after briefly clearing and restoring Station. Both paths
 * do their work on the dispatcher under the same lock, and unloading the control sets Stop so the
 * poll loop exits at its next check.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class StationStatus : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Station has no change callback, so nothing happens when it is set; the poll and the
        /// refresh simply read it each time they run.
        /// </summary>
        public static readonly DependencyProperty StationProperty =
            DependencyProperty.Register("Station", typeof(ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem), typeof(StationStatus),
                new PropertyMetadata());

        /// <summary>
        /// Background thread that polls the station; it ends after Stop is set, up to 3.5 s
        /// after unload, or when the process exits.
        /// </summary>
        System.Threading.Thread loop;

        public StationStatus()
        {
            InitializeComponent();
            this.Unloaded += StationStatus_Unloaded;
            // The thread is created and started in the constructor, so polling begins before the
            // control is loaded; until Station is set, each pass does nothing but wait.
            loop = new System.Threading.Thread(() =>
            {
                while (!Stop)
                {
                    System.Threading.Thread.Sleep(3500);

                    // Dispatcher.Invoke blocks this thread until the UI work finishes, so passes
                    // never overlap and the display properties are only written on the UI thread.
                    this.Dispatcher.Invoke(() =>
                    {
                        lock (locker)
                        {
                            if (Station != null)
                            {
                                // These members are read through dynamic, so they are looked up at
                                // run time on the concrete type of Station rather than on
                                // IRSProxyItem.
                                CountText = ((dynamic)Station).CurrentPulseCount.ToString();
                                StatusColor = ((dynamic)Station).CurrentStatusColor;
                                TimeText = ((dynamic)Station).TimeSinceLastEvent.ToString();
                                RaisePropertyChanged("CountText");
                                RaisePropertyChanged("TimeText");
                                RaisePropertyChanged("StatusColor");
                                // Raising Station too makes bindings that go through the station
                                // object re-read it, even though the reference has not changed.
                                RaisePropertyChanged("Station");
                            }
                        }
                    }
                    );
                }
            });
            // As a background thread it does not keep the process alive at shutdown.
            loop.IsBackground = true;
            loop.Start();
        }

        /// <summary>
        /// Setting Stop lets the loop end at its next check, and unsubscribing means this handler
        /// runs at most once per instance.
        /// </summary>
        private void StationStatus_Unloaded(object sender, RoutedEventArgs e)
        {
            Stop = true;
            this.Unloaded -= StationStatus_Unloaded;
        }

        /// <summary>
        /// StatusColor, TimeText and CountText are plain auto-properties that raise nothing
        /// themselves; the poll and the refresh raise PropertyChanged for them by hand after
        /// writing them.
        /// </summary>
        public System.Windows.Media.Color StatusColor
        {
            get;
            set;
        }

        public string TimeText
        {
            get;
            set;
        }

        public string CountText
        {
            get;
            set;
        }

        public ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem Station
        {
            get { return (ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem)GetValue(StationProperty); }
            set { SetValue(StationProperty, value); }
        }

        /// <summary>
        /// The DependencyProperty for the CommandProperty property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(object), typeof(StationStatus),
                new PropertyMetadata());

        public object Command
        {
            get { return GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// The DependencyProperty for the CommandParameterProperty property.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(StationStatus),
                new PropertyMetadata());

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// The defaults of 20 for CountSize and 14 for Size hold until the XAML or a binding sets a
        /// value.
        /// </summary>
        public static readonly DependencyProperty CountSizeProperty =
            DependencyProperty.Register("CountSize", typeof(int), typeof(StationStatus),
                new PropertyMetadata(20));

        public int CountSize
        {
            get { return (int)GetValue(CountSizeProperty); }
            set { SetValue(CountSizeProperty, value); }
        }

        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(int), typeof(StationStatus),
                new PropertyMetadata(14));

        public int Size
        {
            get { return (int)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public static readonly DependencyProperty FontProperty =
            DependencyProperty.Register("Font", typeof(System.Windows.Media.FontFamily), typeof(StationStatus),
                new PropertyMetadata(new System.Windows.Media.FontFamily("Segoe UI")));

        public System.Windows.Media.FontFamily Font
        {
            get { return (System.Windows.Media.FontFamily)GetValue(FontProperty); }
            set { SetValue(FontProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by the poll and the refresh so that their updates of the display properties do
        /// not interleave.
        /// </summary>
        private string locker = "lock";

        /// <summary>
        /// Written on the UI thread by the Unloaded handler and read by the poll thread at the top
        /// of each pass.
        /// </summary>
        private bool Stop = false;

        /// <summary>
        /// Copying the delegate first means a handler removed between the null check and the call
        /// cannot lead to a null dereference.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Runs the refresh on a new thread so the click handler returns at once; UpdateLoop moves
        /// the actual work back onto the UI thread.
        /// </summary>
        private void RadButton_Click_1(object sender, RoutedEventArgs e)
        {
            System.Threading.Thread refreshThread = new System.Threading.Thread(() =>
            {
                UpdateLoop();
            });
            refreshThread.Start();
        }

        private void UpdateLoop()
        {
            System.Threading.Thread.Sleep(500);
            this.Dispatcher.Invoke(
            () =>
            {
                lock (locker)
                {
                    // SetCurrentValue keeps any binding on Station in place, where plain
                    // assignment would replace it. Setting null and then the saved reference gives
                    // bindings two real changes, so they rebuild even though the same object ends
                    // up in Station. The sleep in between runs on the UI thread while the lock is
                    // held.
                    var store = Station;
                    SetCurrentValue(StationProperty, null);
                    System.Threading.Thread.Sleep(500);
                    SetCurrentValue(StationProperty, store);
                    // Needed because the saved value may itself have been null; the events below
                    // are raised in either case.
                    if (Station != null)
                    {
                        CountText = ((dynamic)Station).CurrentPulseCount.ToString();
                        StatusColor = ((dynamic)Station).CurrentStatusColor;
                        TimeText = ((dynamic)Station).TimeSinceLastEvent.ToString();
                    }
                    RaisePropertyChanged("Station");
                    RaisePropertyChanged("CountText");
                    RaisePropertyChanged("TimeText");
                    RaisePropertyChanged("StatusColor");
                    RaisePropertyChanged("Station");
                }
            });
        }
    }
}
