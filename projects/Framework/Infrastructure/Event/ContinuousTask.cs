using System;
using System.Threading;
using System.Threading.Tasks;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    /// <summary>
    /// Defines a task, which repeat itself after an interval.
    /// </summary>
    internal class ContinuousTask
    {
        /// <summary>
        /// Guards only the Enabled property; the counters and the busy flag are read and written
        /// without it.
        /// </summary>
        private readonly object _lock = new object();
        private Guid _id;
        private Action<object> _action;
        private bool _enabled;
        private System.DateTime _lastExecution;
        private long _totalNumberOfErrors;
        private long _totalNumberOfExecutions;
        private long _totalNumberOfExecutionTries;
        private double _averageExecutionTime;
        private double _lastExecutionTime;
        private int _previousStep;
        private bool _isCalculating;
        private string _name;
        private ManualResetEvent _sleep = new ManualResetEvent(false);
        private int _interval;
        private object _parameter;

        /// <summary>Initializes a new instance of the ContinuousTask class.</summary>
        public ContinuousTask(string name, Action<object> action, object parameter, int interval)
        {
            // A fresh id per instance, so two tasks with the same name still differ.
            _id = Guid.NewGuid();
            _name = name;
            _action = action;
            _enabled = true;
            _isCalculating = false;
            _interval = interval;
            _parameter = parameter;
        }

        /// <summary>
        /// Gets the id of the ContinuousTask.
        /// </summary>
        public Guid Id { get { return _id; } }

        /// <summary>
        /// Gets the Action that has been started by the ContinuousTask.
        /// </summary>
        public Action<object> UpdateGUIAction { get { return _action; } }

        /// <summary>Does start the Action.</summary>
        public void BeginExecute()
        {
            // Counts every call, including those skipped because a run is still going or the task
            // is disabled.
            _totalNumberOfExecutionTries++;

            // Only one run at a time: the busy flag stays set through the action and the following
            // wait.
            if (!_isCalculating && _enabled)
            {
                _lastExecution = System.DateTime.Now;
                _totalNumberOfExecutions++;
                _isCalculating = true;
                // The action runs on a pool thread, so this call returns at once.
                Task.Factory.StartNew(ExecuteAction);
            }
        }

        private void ExecuteAction()
        {
            try
            {
                _action(_parameter);
                // Measured from the start stamp, so it includes any delay before the pool thread
                // picked up the work.
                _lastExecutionTime = (System.DateTime.Now - _lastExecution).TotalMilliseconds;
                // Running mean; e.g. an average of 100 over 3 runs plus a 200 ms run gives
                // (300+200)/4 = 125.
                _averageExecutionTime = ((_averageExecutionTime * (_totalNumberOfExecutions - 1)) + _lastExecutionTime ) / _totalNumberOfExecutions;
                // The wait runs as a separate task, and the busy flag is cleared only after it
                // ends, so runs are spaced at least one interval apart.
                Task.Factory.StartNew(Sleep);
            }
            catch (Exception ex)
            {
                // A failing action clears the busy flag at once, so the next call may start again
                // without the interval wait.
                HandleException(ex);
            }
        }
        private void Sleep()
        {
            try
            {
                // Waits the full interval in milliseconds, as the reset event is never signalled
                // here.
                _sleep.WaitOne(_interval);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // Cleared even if the wait throws, so the task never stays stuck as busy.
                _isCalculating = false;
            }

        }

        private void HandleException(Exception ex)
        {
            // Errors are only counted; the exception itself is dropped.
            _totalNumberOfErrors++;
            _isCalculating = false;
        }

        /// <summary>
        /// Enables and disbles the task.
        /// </summary>
        public bool Enabled
        {
            get
            {
                lock (_lock)
                {
                    return _enabled;
                }
            }
            set
            {
                lock (_lock)
                {
                    _enabled = value;
                }
            }
        }
        /// <summary>
        /// returns true if the taks is executing
        /// </summary>
        public bool IsCalculating
        {
            get
            {
                return _isCalculating;
            }
            set
            {
                _isCalculating = value;
            }
        }
        /// <summary>
        /// Gets the name of the task.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }
        /// <summary>
        /// Gets the interval of the task in milliseconds.
        /// </summary>
        public int Interval
        {
            get { return _interval; }
        }

        /// <summary>
        /// Gets the parameter of the task.
        /// </summary>
        public object Parameter
        {
            get { return _parameter; }
        }
    }
}
