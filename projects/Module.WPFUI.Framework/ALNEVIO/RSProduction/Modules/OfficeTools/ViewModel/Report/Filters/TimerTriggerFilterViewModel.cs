/*
 * Runs the filter repeatedly through a continuous GUI task registered with the event dispatcher,
 * calling ExecuteFilter every Interval seconds. The filter also runs from the Execute command and,
 * when flagged, once the report has loaded. The task id is the shared state, and Guid.Empty means
 * no task exists. RegisterTask creates a task only when none exists, a Context is set and the
 * object is not disposing. It also requires either that design mode is off or that
 * EnabledInDesignMode is true. Changing Interval or EnabledInDesignMode restarts an existing task,
 * sleeping and waking disable and re-enable it, and Dispose unregisters it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class TimerTriggerFilterViewModel : FilterViewModelBase
    {
        IEventDispatcher _eventDispatcher;
        Guid _taskID = Guid.Empty;
        bool _disposing;
        bool _enabledInDesignMode;
        int _interval;

        public TimerTriggerFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context, true)
        {
            _eventDispatcher = container.Resolve<IEventDispatcher>();

            // Registers before Interval is assigned below, so a task made here uses whatever
            // _interval holds at this point. For new instances, setting Interval to 30 then
            // restarts any task registered here.
            RegisterTask();

            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    Width = 72;
                    Height = 72;
                    Interval = 30;
                    VisibleDuringRendering = false;
                    EnabledInDesignMode = false;
                }

                Execute = new RelayCommand(this.ExecuteAction);

                EnableTask();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Set before unregistering so that no later RegisterTask call can create a task during
            // or after disposal.
            _disposing = true;

            UnregisterTask();

            base.Dispose(disposing);
        }

        #region Overrides

        protected override void OnContextSet()
        {

        }
        #endregion

        #region View Properties

        public RelayCommand Execute { get; set; }

        #endregion

        #region View Methods

        internal override void OnReportLoaded()
        {
            base.OnReportLoaded();

            if (_executeOnReportLoaded)
                ExecuteFilter();
        }

        private void ExecuteAction()
        {
            ExecuteFilter();
        }

        private void RestartTask()
        {
            // Only an existing task is restarted, which lets it pick up the new interval or
            // design-mode setting.
            if (_taskID != Guid.Empty)
            {
                UnregisterTask();
                RegisterTask();
            }
        }

        [FilterSetting]
        [Description("Set to true if the filter should trigger when in design mode")]
        public bool EnabledInDesignMode
        {
            get => _enabledInDesignMode;
            set
            {
                if (_enabledInDesignMode != value)
                {
                    _enabledInDesignMode = value;

                    NotifyPropertyChangedGUI(() => EnabledInDesignMode);

                    // Turning design-mode triggering on creates a task if none exists, and the
                    // restart below then re-registers it once more.
                    if (_taskID == Guid.Empty && _enabledInDesignMode)
                        RegisterTask();

                    RestartTask();
                }
            }
        }

        private void EnableTask()
        {
            // With no task, one is registered, subject to RegisterTask's checks; otherwise the
            // existing task is re-enabled.
            if (_taskID == Guid.Empty)
                RegisterTask();
            else
                _eventDispatcher.EnableContinuousGuiTask(_taskID, true);
        }

        private void SuspendTask()
        {
            _eventDispatcher.DisableContinuousGuiTask(_taskID, false);
        }

        protected override void WakingUp()
        {
            EnableTask();
        }

        protected override void GoingToSleep()
        {
            SuspendTask();
        }

        private void UnregisterTask()
        {
            _eventDispatcher.UnregisterContinuousGuiTask(_taskID, true);
            // Clearing the id records that no task exists, which RegisterTask requires before it
            // registers again.
            _taskID = Guid.Empty;
        }

        [FilterSetting]
        [Description("The time interval between executions in seconds (Valid Range: 1 - 86400 seconds)")]
        [Range(1, 86400)]
        public int Interval
        {
            get => _interval;
            set
            {
                // Unchanged values and values below 1 are ignored; the upper bound is declared
                // only by the Range attribute.
                if (_interval != value && value >= 1)
                {
                    _interval = value;

                    NotifyPropertyChangedGUI(() => Interval);

                    RestartTask();
                }
            }
        }

        private void RegisterTask()
        {
            if (_taskID == Guid.Empty && !_disposing && Context != null)
            {
                // In design mode a task is created only when EnabledInDesignMode is true. The
                // interval is multiplied by 1000 when passed, so 30 becomes 30000.
                if (EnabledInDesignMode || !Context.DesignTimeMode)
                    _taskID = _eventDispatcher.RegisterContinuousGuiTask("ReportTimeTrigger", e =>
                        {
                            ExecuteFilter();
                        }, _interval * 1000);
            }
        }
        #endregion

        #region overrides
        public override string Name
        {
            get
            {
                return "Timer trigger";
            }
        }

        protected override void ApplyFilter()
        {
            // Passes the source through unchanged, because this filter only triggers execution.
            FilteredSource = Source;
        }
        #endregion
    }
}
