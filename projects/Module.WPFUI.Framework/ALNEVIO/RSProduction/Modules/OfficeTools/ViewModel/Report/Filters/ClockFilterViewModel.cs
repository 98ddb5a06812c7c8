/*
 * Displays the current date and time as text, formatted by a user-editable pattern, and raises a
 * change notification for Now about once a second so that bound views redraw it. The constructor
 * creates a background thread that loops forever. On each pass it sleeps one second and then sends
 * the notification onto the UI thread through the dispatcher helper. Alignment is stored as WPF
 * enum values but shown in the settings grid as one-letter strings, which the FilterSetting
 * properties translate in both directions. ApplyFilter passes the source through unchanged and
 * starts the ticking thread if it is not running.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using System.Windows;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ClockFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// A .NET custom date and time pattern used by Now; at 22:55:01 on 21 June 2014 this
        /// default yields "2014-06-21 22:55:01".
        /// </summary>
        private string _formatString = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// The ticker thread, created once for each instance; Dispose aborts it and clears the
        /// field.
        /// </summary>
        private Thread _updateTimer;
        private VerticalAlignment _vAlign;
        private HorizontalAlignment _hAlign;

        public ClockFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            // Thread to update timestamps
            _updateTimer = new Thread(() => {
                // The loop has no exit condition, so the thread ends only when it is aborted in
                // Dispose or when the process exits, since it is a background thread.
                while (true)
                {
                    // The sleep comes before the notification, so the first redraw happens one
                    // second after start, and the shown seconds can trail the clock by up to a
                    // second.
                    Thread.Sleep(1000);
                    // The notification goes through the dispatcher so the binding update runs on
                    // the UI thread; the binding then reads Now again, which formats a fresh time.
                    dispatcherHelper.Invoke(() => NotifyPropertyChanged(() => Now));
                }
            }) { IsBackground = true };

            // Set some defaults if this is a new element
            if (HasBackend && BackendInstance.IsNew) 
            {
                // These sizes are applied only when a backend exists and its instance is new, so
                // stored elements keep their saved size.
                Width = 200;
                Height = 75;
            }


            // Ticking starts as soon as the element is built; ApplyFilter performs the same
            // IsAlive check, so either path may come first.
            if (_updateTimer != null && !_updateTimer.IsAlive) 
            {
                _updateTimer.Start();
            }
        }

        /// <summary>
        /// Returns the current local date and time with the specified format.
        /// </summary>
        public string Now
        {
            get 
            {
                try
                {
                    // The time is formatted on every read rather than cached, so each notification
                    // shows a freshly taken value.
                    var dt = RSDateTime.Now;
                    return dt.ToString(this.FormatString);
                }
                catch 
                {                    
                    // ToString throws on an invalid pattern, and this catch accepts any exception;
                    // the bound text then shows this fixed message instead of an exception
                    // escaping a property getter.
                    return "Faulty formatstring";
                }
            }
        }

        public override string Name {get { return "Clock filter"; }}

        public VerticalAlignment VAlign
        {
            get { return _vAlign; }
            set 
            {
                // Notification is raised only on a real change, which avoids redundant layout
                // updates.
                if (_vAlign != value)
                {
                    _vAlign = value;
                    NotifyPropertyChangedGUI(() => VAlign);
                }
            }
        }

        [SLPropertyGrid.Browsable(true)]
        [FilterSetting]
        [System.ComponentModel.Category("Text")]
        public string VerticalAlign
        {
            get
            {
                // Center gives "C", Bottom gives "B", and every other value, including Top and
                // Stretch, gives "T".
                if (VAlign == VerticalAlignment.Center)
                {
                    return "C";
                }

                if (VAlign == VerticalAlignment.Bottom)
                {
                    return "B";
                }

                return "T";
            }
            set
            {
                // Input must be a single character and is upper-cased, so "b" selects Bottom.
                // Empty text, longer text or an unknown letter such as "X" leaves the alignment
                // unchanged.
                if (!string.IsNullOrEmpty(value) && value.Length == 1)
                {
                    switch (value.ToUpper())
                    {
                        case "C":
                            VAlign = VerticalAlignment.Center;
                            break;
                        case "B":
                            VAlign = VerticalAlignment.Bottom;
                            break;
                        case "T":
                            VAlign = VerticalAlignment.Top;
                            break;
                    }
                }
            }
        }

        public HorizontalAlignment HAlign
        {
            get { return _hAlign; }
            set 
            {
                if (_hAlign != value)
                {
                    _hAlign = value;
                    NotifyPropertyChangedGUI(() => HAlign);
                }
            }
        }

        [SLPropertyGrid.Browsable(true)]
        [FilterSetting]
        [System.ComponentModel.Category("Text")]
        public string HorizontalAlign
        {
            get
            {
                // Center gives "C", Right gives "R", and every other value, including Left and
                // Stretch, gives "L".
                if (HAlign == HorizontalAlignment.Center)
                {
                    return "C";
                }

                if (HAlign == HorizontalAlignment.Right)
                {
                    return "R";
                }

                return "L";
            }
            set
            {
                // This follows the same rule as VerticalAlign: one case-insensitive letter, C, R
                // or L, is accepted, and any other input is ignored.
                if (!string.IsNullOrEmpty(value) && value.Length == 1)
                {
                    switch (value.ToUpper())
                    {
                        case "C":
                            HAlign = HorizontalAlignment.Center;
                            break;
                        case "R":
                            HAlign = HorizontalAlignment.Right;
                            break;
                        case "L":
                            HAlign = HorizontalAlignment.Left;
                            break;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Explicit disposal stops the ticker before the base cleanup runs.
                _updateTimer.Abort();
                _updateTimer = null;
            }

            base.Dispose(disposing);
        }


        [FilterSetting]
        [System.ComponentModel.Description("To display the date yyyy-MM-dd\r\nTo display the current time HH:mm:ss\r\n\r\nWith the example 2014-06-21 22:55:01\r\nyyyy = 2014, yy = 14\r\nMM = 06\r\ndd = 21\r\nHH = 22\r\nmm = 55\r\nss = 01\r\n\r\nyou can put these in any order and with any character between for example\r\n\r\nyy-MM HH:ss would show 14-06 22:01")]
        public string FormatString
        {
            get { return _formatString; }
            // No notification is raised here; a new pattern appears on the next tick, when the
            // notification for Now makes the binding format again.
            set { _formatString = value; }
        }

        [FilterSetting]
        public string Help
        {
            get { return "To display the date yyyy-MM-dd\r\nTo display the current time HH:mm:ss\r\n\r\nWith the example 2014-06-21 22:55:01\r\nyyyy = 2014, yy = 14\r\nMM = 06\r\ndd = 21\r\nHH = 22\r\nmm = 55\r\nss = 01\r\n\r\nyou can put these in any order and with any character between for example\r\n\r\nyy-MM HH:ss would show 14-06 22:01"; }
            // The setter discards any value, so Help always returns the same fixed text as the
            // FormatString description.
            set { }
        }

        [SLPropertyGrid.Browsable(false)]
        protected override void ApplyFilter()
        {
            // The clock does no filtering of its own; the source is exposed as is.
            FilteredSource = Source; 
            // Starts the ticker only if it is not already running.
            if (!_updateTimer.IsAlive)
            {
                _updateTimer.Start();
            }
        }
    }

}
