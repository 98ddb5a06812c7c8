/*
 * Wraps one IIOUnit driver and keeps it in step with a data-model object through background
 * threads that start in the constructor. One loop calls doConnection every second and counts
 * consecutive failures in ErrorCounter. Another drains buffered input-trigger events every 100 ms
 * and merges duplicates before raising IOInterfaceInputTrigger. A third runs every second: it
 * creates missing model input and output records, pushes filter times and output states to the
 * driver, and reads input status. That status passes through a per-input InputStatusFilterItem
 * before InputStatus is raised. Each loop stamps its own heartbeat field, and an optional
 * check-alive thread raises LostConnectionTrigger when any stamp goes stale; Dispose clears
 * UnitConnected so the loops end.
 */
using DataRepositoryShared;
using Library.DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Integration.IOInterface;
using ALNEVIO.RSProduction.Utils;
using Library.DataRepositoryShared;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Threading;
using System.Windows.Threading;

using ALNEVIO.RSProduction.Data.Client.Model;

namespace Module.IOInterface.Code
{
    public class IOInterfaceUnit : IDisposable
    {
        #region -- Statusfilters --

        /// <summary>
        /// Debounces one input: a new status is accepted only once FilterTime milliseconds have
        /// passed since the old status was last seen.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        public class InputStatusFilterItem
        {
            public InputStatusFilterItem()
            {
                // new DateTime() is DateTime.MinValue, so the time elapsed from it is huge and the
                // first differing status passes the filter at once.
                LastStatusChanged = new DateTime();
            }

            public bool CurrentStatus { get; set; }

            public DateTime LastStatusChanged { get; set; }

            public double FilterTime { get; set; }

            public DateTime LastFilterTimeUpdate { get; set; }

            /// <summary>
            /// A reading equal to CurrentStatus refreshes LastStatusChanged, while a differing one
            /// leaves it alone, so the elapsed time counts from the last reading of the old value.
            /// Example: FilterTime 5000, true last seen at t=10 s, false read at 12, 13 and 14 s is
            /// ignored, and false read at 15 s is accepted. Elapsed time is taken from
            /// RSDateTime.Now, but the stamp stored is EventTime.
            /// </summary>
            public void SetStatus(DateTime EventTime, bool Status)
            {
                if (Status != CurrentStatus)
                {
                    if ((RSDateTime.Now - LastStatusChanged).TotalMilliseconds >= FilterTime)
                    {
                        CurrentStatus = Status;
                        LastStatusChanged = EventTime;
                    }
                }
                else
                {
                    LastStatusChanged = EventTime;
                }
            }
        }

        private IIOUnit _currentIOInterface;

        /// <summary>
        /// The Synchronized accessors lock on this instance, so reads and writes of the driver
        /// reference from the worker threads and from Dispose are serialized.
        /// </summary>
        public IIOUnit CurrentIOInterface
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return _currentIOInterface; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _currentIOInterface = value; }
        }

        /// <summary>
        /// Heartbeats: each worker loop writes its own field at the start of every pass, and
        /// CheckAliveMethod treats any of them older than 60 s as a lost connection.
        /// </summary>
        private DateTime LastDoIntegration = DateTime.Now;
        private DateTime LastSendMessages = DateTime.Now;
        private DateTime LastSetOutputAndFilter = DateTime.Now;

        private int RefreshTime = 5000;
        private bool UnitConnected = true;

        private long[] InputDivideFactor;
        private long[] InputUpNoOfCycles;
        private long[] InputDownNoOfCycles;

        private ILog _log;

        public Thread IOInterfaceDoIntegration;
        public Thread IOInterfaceSendMessages;
        public Thread IOInterfaceSetOutputAndFilter;
        public Thread IOInterfaceCheckAlive;
        /// <summary>
        /// Number of consecutive failed or throwing doConnection passes; a successful pass resets
        /// it to 0.
        /// </summary>
        public int ErrorCounter;
        private double TimeDifference;

        private int numberOfCyclesFromUpdate = -1;

        /// <summary>
        /// Model object for this interface, used through dynamic; the code expects it to have
        /// Inputs and Outputs collections whose items carry IdNumber.
        /// </summary>
        private object _iointerface;

        /// <summary>
        /// Holds trigger events from drivers that are not RSIoT until SendEvents drains and merges
        /// them.
        /// </summary>
        private readonly ThreadsafeList events = new ThreadsafeList();

        /// <summary>
        /// One filter per input. It is rebuilt whenever the driver returns a status array of a
        /// different length.
        /// </summary>
        private InputStatusFilterItem[] StatusFilterItems;

        private IDispatcherHelper _dispatcherHelper;
        private IEnvironment _environment;

        private string lockString = "Lock";

        #endregion -- Statusfilters --

        #region ===== Events =====

        #region ===== Status - Event =====

        /// <summary>
        /// Invoked directly without a null check, so a handler must be attached before the driver
        /// raises status or the polling loop reads it.
        /// </summary>
        public event IOInterfaceInputStatusEvent InputStatus;

        #endregion ===== Status - Event =====

        #region ===== Trigger - Event =====

        public event IOInterfaceInputTriggerEvent IOInterfaceInputTrigger;

        #endregion ===== Trigger - Event =====

        public event LostConnection LostConnectionTrigger;

        #endregion ===== Events =====

        #region ===== Methods =====

        /// <summary>
        /// The threads start before the constructor returns, and the IOInterface model object is
        /// still null here. Until it is set, the output-and-filter loop skips model syncing.
        /// </summary>
        public IOInterfaceUnit(IIOUnit IOInterface,
                               ILog log,
                               IDispatcherHelper dispatcherHelper,
                               IEnvironment environment)
        {
            CurrentIOInterface = IOInterface;
            _log = log;
            _dispatcherHelper = dispatcherHelper;
            _environment = environment;

            InputDivideFactor = new long[IOInterface.NumberOfInputs];
            InputDownNoOfCycles = new long[IOInterface.NumberOfInputs];
            InputUpNoOfCycles = new long[IOInterface.NumberOfInputs];
            // Driver events are subscribed here, so they can arrive on the driver's threads as
            // soon as the constructor returns.
            IOInterface.InputTrigger += IOInterface_InputTrigger;
            IOInterface.StatusTrigger += IOInterface_StatusTrigger;

            // Thread to updages integration
            IOInterfaceDoIntegration = new Thread(DoIntegration);
            IOInterfaceDoIntegration.Start();

            // Thread to send messages
            IOInterfaceSendMessages = new Thread(SendAndRecieveMessages);
            IOInterfaceSendMessages.Start();

            // Thread to update output and timertime
            IOInterfaceSetOutputAndFilter = new Thread(SetOutputAndFilter);
            IOInterfaceSetOutputAndFilter.Start();

            // The check-alive watchdog runs only for units marked IsDisposable, which can be torn
            // down and rebuilt after LostConnectionTrigger.
            if (CurrentIOInterface.IsDisposable)
            {
                // Thread to check alive
                IOInterfaceCheckAlive = new Thread(CheckAliveMethod);
                IOInterfaceCheckAlive.Start();
            }
        }

        /// <summary>
        /// With OnlyDirectStatus, the driver's own arguments are forwarded unchanged and bypass
        /// debouncing. Otherwise those arguments are dropped and the driver is polled again through
        /// ReadInputStatus.
        /// </summary>
        private void IOInterface_StatusTrigger(object sender, IOInterfaceInputStatusEventArgs e)
        {
            if (CurrentIOInterface.OnlyDirectStatus)
            {
                InputStatus(this, e);
            }
            else
            {
                ReadInputStatus();
            }
        }

        /// <summary>
        /// Wakes every 30 s. As long as a heartbeat stays stale, it raises LostConnectionTrigger
        /// again on every pass. Exceptions are swallowed so the watchdog keeps running.
        /// </summary>
        private void CheckAliveMethod()
        {
            try
            {
                while (UnitConnected && !_environment.ShuttingDown)
                {
                    try
                    {
                        var checkTime = DateTime.Now.AddSeconds(-60);
                        // A loop blocked or dead for over a minute leaves its stamp behind
                        // checkTime, and any one such loop is enough to fire.
                        if (LastDoIntegration < checkTime ||
                            LastSendMessages < checkTime ||
                            LastSetOutputAndFilter < checkTime)
                        {
                            LostConnectionTrigger(this, new EventArgs());
                        }
                        Thread.Sleep(30000);
                    }
                    catch { }
                }
            }
            catch
            {
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void IOInterface_InputTrigger(object sender, IOInterfaceInputTriggerEventArgs e)
        {
            // RSIoT drivers get their triggers forwarded at once on the calling thread. Every
            // other driver's triggers are queued and merged by SendEvents on the messages thread.
            if (CurrentIOInterface != null && CurrentIOInterface as RSIoT != null)
            {
                IOInterfaceInputTrigger(this, e);
            }
            else
            {
                events.AddItem(e);
            }
        }

        public object IOInterface
        {
            get { return _iointerface; }
            // Setting the model object also hands it to the driver as IOInterfaceInstance, so both
            // sides refer to the same record.
            set
            {
                _iointerface = value;
                CurrentIOInterface.IOInterfaceInstance = value;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void SendAndRecieveMessages()
        {
            try
            {
                var mostDays = RSDateTime.Now;

                while (UnitConnected && !_environment.ShuttingDown)
                {
                    try
                    {
                        LastSendMessages = DateTime.Now;
                        SendEvents();

                    }
                    catch (Exception ex)
                    {
                        _log.UnhandledException(ex, "IOInterface");
                    }
                    // Queued triggers are delivered in batches at most about 100 ms after they
                    // arrive.
                    Thread.Sleep(100);
                }
                _log.Information("IOInterface - SendAndRecieveMessages thread aborted", "IOInterface");
            }
            catch
            {
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void SetOutputAndFilter()
        {
            try
            {
                var mostDays = RSDateTime.Now;

                while (UnitConnected && !_environment.ShuttingDown)
                {
                    try
                    {
                        LastSetOutputAndFilter = DateTime.Now;

                        try
                        {
                            if (IOInterface != null)
                            {
                                dynamic DynamicIOInterface = IOInterface;
                                // Creates model records for indexes from the current count up to
                                // the driver's count, named from InputNames. Example: 8 driver
                                // inputs and 5 model inputs create records 5, 6 and 7. This
                                // assumes the existing records are numbered 0 to Count-1.
                                if (CurrentIOInterface.NumberOfInputs > DynamicIOInterface.Inputs.Count)
                                {
                                    for (int init = DynamicIOInterface.Inputs.Count; init < CurrentIOInterface.NumberOfInputs; init++)
                                    {
                                        dynamic Input = _environment.Model.CreateNew(RSEntityTypes.RSIOInterfaceInput);
                                        Input.IdNumber = init;
                                        Input.IOInterface = IOInterface;
                                        Input.Name = CurrentIOInterface.InputNames[init];
                                        _environment.Model.Save(Input);
                                    }
                                }

                                // Same backfill for outputs, with names taken from OutputNames.
                                if (CurrentIOInterface.NumberOfOutputs > DynamicIOInterface.Outputs.Count)
                                {
                                    for (int init = DynamicIOInterface.Outputs.Count; init < CurrentIOInterface.NumberOfOutputs; init++)
                                    {
                                        dynamic Output = _environment.Model.CreateNew(RSEntityTypes.RSIOInterfaceOutput);
                                        Output.IdNumber = init;
                                        Output.IOInterface = IOInterface;
                                        Output.Name = CurrentIOInterface.OutputNames[init];
                                        _environment.Model.Save(Output);
                                    }
                                }

                                // Set filter
                                foreach (dynamic input in DynamicIOInterface.Inputs)
                                {
                                    //Maximaum Input number is limited because the input collection contais a value for each iofilter and each input can have multiple ioFilters.
                                    if (input.IdNumber < CurrentIOInterface.NumberOfInputs)
                                    {
                                        //SetInputs from database
                                        CurrentIOInterface.SetInputFilterTime(input.IdNumber, input.FilterSetting);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.UnhandledException(ex, "IOInterface");
                        }

                        // Kept in a separate try so that output states are still pushed when the
                        // input sync or filter step throws.
                        try
                        {
                            if (IOInterface != null)
                            {
                                dynamic DynamicIOInterface = IOInterface;

                                // Set each output
                                foreach (dynamic output in DynamicIOInterface.Outputs)
                                {
                                    // Model outputs whose IdNumber is beyond the driver's range
                                    // are skipped rather than sent.
                                    if (output.IdNumber < CurrentIOInterface.NumberOfOutputs)
                                    {
                                        CurrentIOInterface.SetOutput(output.IdNumber, output.Status, false, output.AnalogValue);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.UnhandledException(ex, "IOInterface");
                        }

                        // Drivers that set DisableInputStatusRead are polled only when they raise
                        // StatusTrigger themselves.
                        if (!CurrentIOInterface.DisableInputStatusRead)
                        {
                            ReadInputStatus();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.UnhandledException(ex, "IOInterface");
                    }
                    Thread.Sleep(1000);
                }
                _log.Information("IOInterface - Set output and filter thread aborted", "IOInterface");
            }
            catch
            {
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void DoIntegration()
        {
            try
            {
                // doConnection runs once per second. A unit that reports IsDisposable and has more
                // than 40 consecutive failures, about 41 seconds of them, raises
                // LostConnectionTrigger. The check sits both before each attempt and after a
                // throwing one, so the trigger repeats every pass until the counter resets or the
                // loop ends.
                while (UnitConnected && !_environment.ShuttingDown)
                {
                    // This is for oustom io to trigger a reconnection.
                    if (ErrorCounter > 40 && CurrentIOInterface.IsDisposable)
                    {
                        LostConnectionTrigger(this, new EventArgs());
                    }
                    try
                    {
                        LastDoIntegration = DateTime.Now;

                        if (!CurrentIOInterface.doConnection())
                        {
                            ErrorCounter++;
                        }
                        else
                        {
                            ErrorCounter = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.UnhandledException(ex, "IOInterface");
                        ErrorCounter++;

                        // This is for oustom io to trigger a reconnection.
                        if (ErrorCounter > 40 && CurrentIOInterface.IsDisposable)
                        {
                            LostConnectionTrigger(this, new EventArgs());
                        }
                    }
                    Thread.Sleep(1000);
                }
                _log.Information("IOInterface - DoIntegration thread aborted", "IOInterface");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Polls the raw input statuses and runs them through the debounce filters. When the filter
        /// array is missing or its length differs from the driver's array, the filters are rebuilt
        /// from the raw values and that pass reports them unfiltered. Otherwise each input's filter
        /// time is refreshed from the model every 30 s before the new reading is applied.
        /// </summary>
        [HandleProcessCorruptedStateExceptions] // .Net 4 - Read AccessViolation
        public void ReadInputStatus()
        {
            IOInterfaceInputStatusEventArgs e = new IOInterfaceInputStatusEventArgs();

            var now = RSDateTime.Now;

            e.IOInterfaceID = CurrentIOInterface.IOInterfaceID;
            // The event timestamp is a second read of RSDateTime.Now, separate from the now used
            // for filtering.
            e.timeStamp = RSDateTime.Now;

            var CurrentStatus = CurrentIOInterface.GetCurrentInputStatus();
            if (StatusFilterItems == null || StatusFilterItems.Length != CurrentStatus.Length)
            {
                GenerateInputStatusFilterItems(CurrentStatus);
            }
            else
            {
                //Check if status has changed
                for (int i = 0; i < CurrentStatus.Length; i++)
                {
                    if (((now - StatusFilterItems[i].LastFilterTimeUpdate).TotalSeconds > 30))
                    {
                        UpdateFilterSetting(i, StatusFilterItems[i], now);
                    }
                    StatusFilterItems[i].SetStatus(now, CurrentStatus[i]);
                }
            }

            // The event carries the filtered statuses, not the raw array, in input order.
            e.InputStatus = StatusFilterItems.Select(x => x.CurrentStatus).ToArray();

            InputStatus(this, e);
        }

        /// <summary>
        /// Finds the model input whose IdNumber equals index. It uses that input's StatusFilter
        /// when the input exists and has that property, and 5000 ms otherwise. Restamping
        /// LastFilterTimeUpdate postpones the next lookup by 30 s.
        /// </summary>
        private void UpdateFilterSetting(int index, InputStatusFilterItem inputStatusFilterItem, DateTime now)
        {
            dynamic Input = ((IEnumerable<IRSProxyItem>)(RSReferenceCollectionBase)((dynamic)IOInterface).Inputs).FirstOrDefault(x => ((dynamic)x).IdNumber == index);
            double FilterTime = 5000;

            if (Input != null && TypeHelper.PropertyExist(Input, "StatusFilter"))
            {
                FilterTime = Input.StatusFilter;
            }
            inputStatusFilterItem.FilterTime = FilterTime;
            inputStatusFilterItem.LastFilterTimeUpdate = now;
        }

        /// <summary>
        /// Seeds one filter per input with the current raw status and now as LastStatusChanged. A
        /// change read right after the rebuild must therefore wait out the full filter time.
        /// </summary>
        private void GenerateInputStatusFilterItems(bool[] statuses)
        {
            var list = new List<InputStatusFilterItem>();
            var now = RSDateTime.Now;

            for (int i = 0; i < statuses.Length; i++)
            {
                dynamic Input = ((IEnumerable<IRSProxyItem>)(RSReferenceCollectionBase)((dynamic)IOInterface).Inputs).FirstOrDefault(x => ((dynamic)x).IdNumber == i);
                double FilterTime = 5000;
                if (Input != null && TypeHelper.PropertyExist(Input, "StatusFilter"))
                {
                    FilterTime = Input.StatusFilter;
                }

                list.Add(new InputStatusFilterItem()
                {
                    FilterTime = FilterTime,
                    LastFilterTimeUpdate = now,
                    CurrentStatus = statuses[i],
                    LastStatusChanged = now
                });
            }

            StatusFilterItems = list.ToArray();
        }

        /// <summary>
        /// Takes and empties the queue in one call, then groups the events by InputNumber and Data.
        /// Within a group, NumberOfEvents is summed with 0 counted as 1, timeStamp is the earliest
        /// stamp and LastTimeStamp the latest, and the other fields come from the first event.
        /// Example: three events for input 2 with equal Data and counts 0, 0 and 3 become one event
        /// with 5.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void SendEvents()
        {
            foreach (var trigger in events.GetAndClearList().Cast<IOInterfaceInputTriggerEventArgs>().ToList().GroupBy(e => new { e.InputNumber, e.Data }).Select((groupedEvents) => new IOInterfaceInputTriggerEventArgs()
            {
                Data = groupedEvents.FirstOrDefault().Data,
                InputNumber = groupedEvents.FirstOrDefault().InputNumber,
                InputType = groupedEvents.FirstOrDefault().InputType,
                IOInterfaceID = groupedEvents.FirstOrDefault().IOInterfaceID,
                NumberOfEvents = groupedEvents.Sum(x => x.NumberOfEvents != 0 ? x.NumberOfEvents : 1),
                timeStamp = groupedEvents.OrderBy(x => x.timeStamp).FirstOrDefault().timeStamp,
                LastTimeStamp = groupedEvents.OrderByDescending(x => x.timeStamp).FirstOrDefault().timeStamp,
            }).ToList())
            {
                IOInterfaceInputTrigger(this, trigger);
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Clearing UnitConnected ends every loop at its next condition check, including the
        /// check-alive loop, which is not aborted here. The three worker threads are also aborted.
        /// The log and driver references are cleared last.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public void Dispose()
        {
            _log.Information("IOInterface - Start disposing IOInterface after loosing contact", "IOInterface");
            UnitConnected = false;

            IOInterfaceDoIntegration.Abort();
            IOInterfaceSendMessages.Abort();
            IOInterfaceSetOutputAndFilter.Abort();

            _log.Information("IOInterface - Done disposing IOInterface after loosing contact", "IOInterface");
            _log = null;
            CurrentIOInterface = null;
        }

        #endregion
        #endregion
    }
}
