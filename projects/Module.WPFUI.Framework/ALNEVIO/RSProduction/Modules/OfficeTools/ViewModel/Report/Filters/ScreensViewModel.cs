/*
 * Holds one selected screen item as a report filter, taken dynamically so its ShowClock,
 * ClockFormat, Cells and Title members are read at run time. Setting ScreenInstance clones the
 * screen's cells and rebuilds the filters, then raises change notifications on the dispatcher. A
 * background thread ticks once a second and refreshes CurrentDateTime while the screen shows a
 * clock. The constructor loads XAML content from a stored item and gives a new backend default
 * layout values. Dispose aborts the thread and disposes the filters.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using DataRepositoryShared;
using Microsoft.Practices.Unity;
using SLPropertyGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ScreensViewModel : FilterViewModelBase
    {
        private IEventDispatcher cachedEventDispatcher;

        /// <summary>
        /// Resolved from the container on first read and then reused from cachedEventDispatcher.
        /// </summary>
        private IEventDispatcher EventDispatcher
        {
            get
            {
                if (cachedEventDispatcher == null)
                {
                    cachedEventDispatcher = container.Resolve<IEventDispatcher>();
                }
                return cachedEventDispatcher;
            }
        }
        
        private Thread _updateTimer;
        private Dictionary<Guid, List<List<FilterViewModelBase>>> cachedFilters = new Dictionary<Guid, List<List<FilterViewModelBase>>>();
        private List<FilterViewModelBase> cachedIntervalFilter = new List<FilterViewModelBase>();
        private List<FilterViewModelBase> cachedFormsFilter = new List<FilterViewModelBase>();
        private List<FilterViewModelBase> cachedDimensionFilter = new List<FilterViewModelBase>();

        private Dictionary<Guid, Guid> registeredGuiTasks = new Dictionary<Guid, Guid>();
        private Guid mainScreenUpdater = Guid.Empty;

        private ManualResetEvent resetEvent = new ManualResetEvent(false);
        private DateTime lastExternallyTriggeredCalculation = DateTime.MinValue;

        [Browsable(false)]
        private dynamic _screenInstance;
        private List<object> _clonedCells = new List<object>();
        public ScreensViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {

            // The thread is only built here and is started at the end of the constructor. Each
            // pass sleeps one second and raises a change for CurrentDateTime only when a screen is
            // set and its ShowClock is true. The notification runs through dispatcherHelper rather
            // than on this thread.
            _updateTimer = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(1000);
                    if (_screenInstance != null && _screenInstance.ShowClock)
                    {
                        dispatcherHelper.Invoke(() =>
                        {
                            NotifyPropertyChanged(() => this.CurrentDateTime);
                        });
                    }
                }
            });

            // XamlContent is set only when the item with this fixed Guid exists; otherwise it
            // keeps whatever value it already had.
            dynamic drStored = env.Model.GetItem(new Guid("f1953ad7-5a68-4cbc-beeb-d7f40c33b47a"));
            if (drStored != null)
            {
                XamlContent = drStored.XAMLSource;
            }
            if (HasBackend)
            {
                // A new backend starts at 800 by 600 with no padding, margin or border and a
                // transparent background.
                if(BackendInstance.IsNew)
                {
                    Width = 800;
                    Height = 600;

                    Padding = new System.Windows.Thickness(0.0);
                    Margin = new System.Windows.Thickness(0.0);
                    BorderThickness = new System.Windows.Thickness(0.0);
                    BackgroundColor = System.Windows.Media.Colors.Transparent;
                }
            }

            // The thread was created above and is not yet running, so this starts it.
            if (_updateTimer != null && !_updateTimer.IsAlive)
            {
                _updateTimer.Start();
            }
            
        }

        public string CurrentDateTime
        {
            get
            {
                try
                {
                    // Formats the current time with the screen's ClockFormat, so "HH:mm" gives a
                    // text like "14:05". With no screen or no clock, the result is an empty
                    // string.
                    if (_screenInstance != null && _screenInstance.ShowClock)
                    {
                        return RSDateTime.Now.ToString(_screenInstance.ClockFormat);
                    }
                    else
                    {
                        return "";
                    }
                }
                catch
                {
                    return "Faulty formatstring";
                }
            }
        }

        public List<object> AvailableScreens
        {
            get
            {
                // Queried on every read, so each call builds a new list sorted by each screen's
                // Title text.
                return env.Model.GetItems(RSEntityTypes.RSScreen, true).OrderBy(x => ((dynamic)x).Title.ToString()).ToList<object>();
            }
        }
		
		[Browsable(false)]
        public override IEnumerable<ReportDataItem> FilteredSource
        {
            get
            {
                // Until a filtered set is assigned, or after null is assigned, readers get the
                // unfiltered Source.
                if (filteredSource == null)
                {
                    return Source;
                }
                else
                {
                    return filteredSource;
                }
            }

            set
            {
                filteredSource = value;
            }
        }
		
		internal override void OnReportLoaded()
        {
            base.OnReportLoaded();
        }
		
		
		[Browsable(false)]
        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                return base.Source;
            }

            set
            {
                base.Source = value;
            }
        }

        [FilterSetting]
        [Browsable(false)]
        public IRSProxyItem ScreenInstance
        {
            get { return _screenInstance; }
            set
            {
                // Assigning the same instance again does nothing, so the cells are not recloned
                // and the filters are not rebuilt.
                if (_screenInstance != value)
                {
                    _screenInstance = value;
                    // The cells are cloned before BuildFilters runs. Both notifications, including
                    // one for Cells, are raised through dispatcherHelper after that work is done.
                    CloneCells();
                    BuildFilters();
                    dispatcherHelper.Invoke(() =>
                        {
                            NotifyPropertyChanged(() => this.ScreenInstance);
                            NotifyPropertyChanged(() => this.Cells);
                        });
                }
            }
        }

        private void CloneCells()
        {
            // Clearing first means a null screen leaves the list empty. Otherwise the list holds
            // one Clone result for each of the screen's cells.
            _clonedCells.Clear();
            if (_screenInstance != null)
            {
                foreach (var cell in _screenInstance.Cells)
                {
                    _clonedCells.Add(cell.Clone());
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The thread and the filters are released only on an explicit dispose. The field is
            // nulled so the thread is not aborted a second time, and the base class is disposed
            // last.
            if (disposing)
            {
                if (_updateTimer != null)
                {
                    _updateTimer.Abort();
                }
                _updateTimer = null;
                DisposeFilters();
            }
            base.Dispose(disposing);
        }
    }
}
