/*
 * Holds one client's runtime statistics as bindable properties: identity values (terminal,
 * session, user), timestamps, event and call counters, startup phase times, package counts and
 * event dispatcher load. Most counters live in internal long fields that the statistics service
 * changes directly with Interlocked operations. Their property setters never raise change events,
 * so the service calls NotifyPropertyChanged itself when notification is on. Identity, timestamp,
 * memory, phase and dispatcher properties raise PropertyChanged from their setters, several only
 * when the value actually differs. Every event goes through the injected dispatcher helper, and
 * none is raised when that helper is null or nobody is subscribed.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using System;
using System.ComponentModel;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    /// <summary>
    /// Implements INotifyPropertyChanged so a view can bind to the values. The statistics service
    /// creates one instance and hands that same reference out through its CurrentItem property.
    /// </summary>
    public class ClientStatistic : INotifyPropertyChanged
    {
        /// <summary>
        /// Used only by NotifyPropertyChanged. If it is null, no PropertyChanged event is ever
        /// raised, although property values still change.
        /// </summary>
        IDispatcherHelper _dispatcher;
        /// <summary>
        /// The dispatcher may be null, in which case the object works as a silent value holder.
        /// </summary>
        public ClientStatistic(IDispatcherHelper dispatcher)
        {
            _dispatcher = dispatcher;
        }
        object _terminal;
        /// <summary>
        /// The setter raises the event on every assignment, even when the same object is assigned
        /// again, because it has no equality check.
        /// </summary>
        public object Terminal
        {
            get { return _terminal; }
            internal set
            {
                _terminal = value;
                NotifyPropertyChanged("Terminal");
            }
        }

        string _sessionID;
        /// <summary>
        /// The service copies the session ID it captured in Enable into this property. Like
        /// Terminal, it notifies on every assignment.
        /// </summary>
        public string SessionID {
            get { return _sessionID; }
            internal set
            {
                _sessionID = value;
                NotifyPropertyChanged("SessionID");
            }
        }
        /// <summary>
        /// Starts as a boxed integer zero, so readers cannot assume a user item until one has been
        /// assigned.
        /// </summary>
        object _currentUser = 0;
        public object CurrentUser
        {
            get { return _currentUser; }
            internal set
            {
                // Both operands are typed object, so != compares references. Assigning a different
                // instance that represents the same user still raises the event, while assigning
                // the identical instance does not.
                if (_currentUser != value)
                {
                    _currentUser = value;
                    NotifyPropertyChanged("CurrentUser");
                }
            }
        }

        DateTime _timeStamp;
        /// <summary>
        /// Notifies on every assignment with no equality check, so rewriting the same time still
        /// raises an event.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            internal set
            {
                _timeStamp = value;
                NotifyPropertyChanged("TimeStamp");
            }
        }
        DateTime _lastTimeStamp;
        /// <summary>
        /// The service's LastUpdate writes RSDateTime.Now here through a dynamic call on
        /// CurrentItem.
        /// </summary>
        public DateTime LastTimeStamp
        {
            get { return _lastTimeStamp; }
            internal set
            {
                _lastTimeStamp = value;
                NotifyPropertyChanged("LastTimeStamp");
            }
        }
        /// <summary>
        /// Counter fields are internal and writable so the service can pass them by ref to
        /// Interlocked methods, which a property cannot be.
        /// </summary>
        internal long _eventsThrown = 0;
        /// <summary>
        /// The setter assigns the field without notifying. Change events for this counter come only
        /// from the service, and only while its NotifyEnabled flag is true.
        /// </summary>
        public long EventsThrown
        {
            get { return _eventsThrown; }
            internal set
            {
                _eventsThrown = value;
            }
        }

        internal long _workflowExecutions = 0;
        /// <summary>
        /// Same pattern as EventsThrown. The service's WorkflowExecuted increments this counter by
        /// one per call.
        /// </summary>
        public long WorkflowExecutions
        {
            get { return _workflowExecutions; }
            internal set
            {
                _workflowExecutions = value;
            }
        }

        internal long _workflowExecutionsFailed = 0;
        /// <summary>
        /// Incremented by the service's WorkflowExecutionFailed, independently of
        /// WorkflowExecutions.
        /// </summary>
        public long WorkflowExecutionsFailed
        {
            get { return _workflowExecutionsFailed; }
            internal set
            {
                _workflowExecutionsFailed = value;
            }
        }

        internal long _exceptionsThrown = 0;
        /// <summary>
        /// Counts explicit ExceptionThrown calls only. First-chance and unhandled exceptions are
        /// tallied in their own fields further down.
        /// </summary>
        public long ExceptionsThrown
        {
            get { return _exceptionsThrown; }
            internal set
            {
                _exceptionsThrown = value;
            }
        }
        internal long _pythonScriptExecutions = 0;
        /// <summary>
        /// Script runs and script failures are separate counters, each incremented by its own
        /// service method.
        /// </summary>
        public long PythonScriptExecutions
        {
            get { return _pythonScriptExecutions; }
            internal set
            {
                _pythonScriptExecutions = value;
            }
        }

        internal long _pythonScriptExecutionsFailed = 0;
        public long PythonScriptExecutionsFailed
        {
            get { return _pythonScriptExecutionsFailed; }
            internal set
            {
                _pythonScriptExecutionsFailed = value;
            }
        }
        internal long _createdItems = 0;
        public long CreatedItems
        {
            get { return _createdItems; }
            internal set
            {
                _createdItems = value;
            }
        }

        internal long _savedItems = 0;
        /// <summary>
        /// SavedItems is raised by ItemSaved and SavedNewItems by NewItemSaved. The service
        /// increments each on its own call, so one does not imply the other.
        /// </summary>
        public long SavedItems
        {
            get { return _savedItems; }
            internal set
            {
                _savedItems = value;
            }
        }
        internal long _savedNewItems = 0;
        public long SavedNewItems
        {
            get { return _savedNewItems; }
            internal set
            {
                _savedNewItems = value;
            }
        }
        internal long _deletedItems = 0;
        public long DeletedItems
        {
            get { return _deletedItems; }
            internal set
            {
                _deletedItems = value;
            }
        }
        /// <summary>
        /// Each of the request counters from here to SendResetChangesOnClient is increased by one
        /// by the matching ...Executed method of the service.
        /// </summary>
        internal long _getCurrentSettings = 0;
        public long GetCurrentSettings
        {
            get { return _getCurrentSettings; }
            internal set
            {
                _getCurrentSettings = value;
            }
        }
        internal long _getDefinitionsFromHub = 0;
        public long GetDefinitionsFromHub
        {
            get { return _getDefinitionsFromHub; }
            internal set
            {
                _getDefinitionsFromHub = value;
            }
        }
        internal long _getModelPackage = 0;
        public long GetModelPackage
        {
            get { return _getModelPackage; }
            internal set
            {
                _getModelPackage = value;
            }
        }
        internal long _getModelSize = 0;
        public long GetModelSize
        {
            get { return _getModelSize; }
            internal set
            {
                _getModelSize = value;
            }
        }
        internal long _sendChangeRecieved = 0;
        public long SendChangeRecieved
        {
            get { return _sendChangeRecieved; }
            internal set
            {
                _sendChangeRecieved = value;
            }
        }
        internal long _sendCheckInMessage = 0;
        public long SendCheckInMessage
        {
            get { return _sendCheckInMessage; }
            internal set
            {
                _sendCheckInMessage = value;
            }
        }
        internal long _sendGetServerTime = 0;
        public long SendGetServerTime
        {
            get { return _sendGetServerTime; }
            internal set
            {
                _sendGetServerTime = value;
            }
        }
        internal long _sendNewChanges = 0;
        public long SendNewChanges
        {
            get { return _sendNewChanges; }
            internal set
            {
                _sendNewChanges = value;
            }
        }
        internal long _sendResetChangesOnClient = 0;
        public long SendResetChangesOnClient
        {
            get { return _sendResetChangesOnClient; }
            internal set
            {
                _sendResetChangesOnClient = value;
            }
        }
        /// <summary>
        /// Unlike the counters above, the service writes the three SyncClientChanges fields with
        /// Interlocked.Exchange. They therefore hold the last amount reported, not a running total:
        /// reporting 5 then 3 leaves 3.
        /// </summary>
        internal long _syncClientChangesRecieved = 0;
        public long SyncClientChangesRecieved
        {
            get { return _syncClientChangesRecieved; }
            internal set
            {
                _syncClientChangesRecieved = value;
            }
        }
        internal long _syncClientChangesResent = 0;
        public long SyncClientChangesResent
        {
            get { return _syncClientChangesResent; }
            internal set
            {
                _syncClientChangesResent = value;
            }
        }
        internal long _syncClientChangesSent = 0;
        public long SyncClientChangesSent
        {
            get { return _syncClientChangesSent; }
            internal set
            {
                _syncClientChangesSent = value;
            }
        }

        internal long _oEEItemCalculated = 0;
        /// <summary>
        /// Incremented once per OEEItemCalculated call on the service.
        /// </summary>
        public long OEEItemCalculated
        {
            get { return _oEEItemCalculated; }
            internal set
            {
                _oEEItemCalculated = value;
            }
        }

        internal long _webserviceCallFailed = 0;
        /// <summary>
        /// Incremented by the service's WebserviceCallFailed. Total calls are counted separately by
        /// WebserviceTotalCalls.
        /// </summary>
        public long WebserviceCallFailed
        {
            get { return _webserviceCallFailed; }
            internal set
            {
                _webserviceCallFailed = value;
            }
        }

        internal long _webserviceTotalCalls = 0;
        public long WebserviceTotalCalls
        {
            get { return _webserviceTotalCalls; }
            internal set
            {
                _webserviceTotalCalls = value;
            }
        }
        /// <summary>
        /// Running sum in whole milliseconds. The service adds each waiting time cast to long,
        /// which drops the fraction, so reports of 12.9 and 7.4 ms add 12 and 7 for a total of 19.
        /// </summary>
        internal long _webserviceTotalWaitingTime = 0;
        public long WebserviceTotalWaitingTime
        {
            get { return _webserviceTotalWaitingTime; }
            internal set
            {
                _webserviceTotalWaitingTime = value;
            }
        }
        /// <summary>
        /// Raises PropertyChanged by handing a closure to the dispatcher helper's Invoke. The
        /// service calls this directly after changing a counter field, because those fields bypass
        /// the setters.
        /// </summary>
        internal void NotifyPropertyChanged(string propName)
        {
            // Skips raising when nobody has subscribed or no dispatcher was supplied. In either
            // case the value change itself still stands.
            if (PropertyChanged != null && _dispatcher != null)
            {
                _dispatcher.Invoke(() =>
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propName));
                });
            }
        }

        /// <summary>
        /// Read-only to consumers. Only the service's AppDomain UnhandledException handler
        /// increments this field.
        /// </summary>
        internal long _unhandledExceptions = 0;
        public long UnhandledExceptions
        {
            get { return _unhandledExceptions; }
        }

        /// <summary>
        /// Incremented by the service's FirstChanceException handler. That handler runs for every
        /// exception thrown in the AppDomain, including ones caught afterwards.
        /// </summary>
        internal long _firstChanceExceptions = 0;
        public long FirstChanceExceptions
        {
            get { return _firstChanceExceptions; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set from GC.GetTotalMemory(false), in bytes. The setter notifies only when the number
        /// changes.
        /// </summary>
        long _memoryUsage = 0;
        public long MemoryUsage
        {
            get { return _memoryUsage; }
            internal set
            {
                if (_memoryUsage != value)
                {
                    _memoryUsage = value;
                    NotifyPropertyChanged("MemoryUsage");
                }
            }
        }

        /// <summary>
        /// Declared beside the phase fields but exposed by EventDispatcherWorkerThreads further
        /// down. It is internal so the service can write it with Interlocked.Exchange.
        /// </summary>
        internal int _eventDispatcherWorkerThreads = 0;
        /// <summary>
        /// Phase times start as new DateTime(), which equals DateTime.MinValue. A phase that has
        /// not started or finished therefore reads as that minimum value.
        /// </summary>
        DateTime _loginStarted = new DateTime();
        DateTime _loginFinished = new DateTime();
        DateTime _preInitStarted = new DateTime();
        DateTime _preInitFinished = new DateTime();
        DateTime _postInitStarted = new DateTime();
        DateTime _postInitFinished = new DateTime();
        DateTime _loadDefinitionsStarted = new DateTime();
        DateTime _loadDefinitionsFinished = new DateTime();
        DateTime _buildTypeCacheStarted = new DateTime();
        DateTime _buildTypeCacheFinished = new DateTime();
        DateTime _initProxyInstancesStarted = new DateTime();
        DateTime _initProxyInstancesFinished = new DateTime();
        /// <summary>
        /// Unlike the other phase properties, LoginStarted and LoginFinished have public setters,
        /// so code outside this assembly can stamp them.
        /// </summary>
        public DateTime LoginStarted
        {
            get { return _loginStarted; }
            set
            {
                // Equality guard: rewriting the same time raises no event.
                if (_loginStarted != value)
                {
                    _loginStarted = value;
                    NotifyPropertyChanged("LoginStarted");
                }
            }
        }
        public DateTime LoginFinished
        {
            get { return _loginFinished; }
            set
            {
                if (_loginFinished != value)
                {
                    _loginFinished = value;
                    NotifyPropertyChanged("LoginFinished");
                }
            }
        }
        /// <summary>
        /// The remaining Started/Finished pairs have internal setters and the same equality guard.
        /// </summary>
        public DateTime PreInitStarted
        {
            get { return _preInitStarted; }
            internal set
            {
                if (_preInitStarted != value)
                {
                    _preInitStarted = value;
                    NotifyPropertyChanged("PreInitStarted");
                }
            }
        }
        public DateTime PreInitFinished
        {
            get { return _preInitFinished; }
            internal set
            {
                if (_preInitFinished != value)
                {
                    _preInitFinished = value;
                    NotifyPropertyChanged("PreInitFinished");
                }
            }
        }
        public DateTime PostInitStarted
        {
            get { return _postInitStarted; }
            internal set
            {
                if (_postInitStarted != value)
                {
                    _postInitStarted = value;
                    NotifyPropertyChanged("PostInitStarted");
                }
            }
        }
        public DateTime PostInitFinished
        {
            get { return _postInitFinished; }
            internal set
            {
                if (_postInitFinished != value)
                {
                    _postInitFinished = value;
                    NotifyPropertyChanged("PostInitFinished");
                }
            }
        }
        public DateTime LoadDefinitionsStarted
        {
            get { return _loadDefinitionsStarted; }
            internal set
            {
                if (_loadDefinitionsStarted != value)
                {
                    _loadDefinitionsStarted = value;
                    NotifyPropertyChanged("LoadDefinitionsStarted");
                }
            }
        }
        public DateTime LoadDefinitionsFinished
        {
            get { return _loadDefinitionsFinished; }
            internal set
            {
                if (_loadDefinitionsFinished != value)
                {
                    _loadDefinitionsFinished = value;
                    NotifyPropertyChanged("LoadDefinitionsFinished");
                }
            }
        }
        public DateTime BuildTypeCacheStarted
        {
            get { return _buildTypeCacheStarted; }
            internal set
            {
                if (_buildTypeCacheStarted != value)
                {
                    _buildTypeCacheStarted = value;
                    NotifyPropertyChanged("BuildTypeCacheStarted");
                }
            }
        }
        public DateTime BuildTypeCacheFinished
        {
            get { return _buildTypeCacheFinished; }
            internal set
            {
                if (_buildTypeCacheFinished != value)
                {
                    _buildTypeCacheFinished = value;
                    NotifyPropertyChanged("BuildTypeCacheFinished");
                }
            }
        }
        public DateTime InitProxyInstancesStarted
        {
            get { return _initProxyInstancesStarted; }
            internal set
            {
                if (_initProxyInstancesStarted != value)
                {
                    _initProxyInstancesStarted = value;
                    NotifyPropertyChanged("InitProxyInstancesStarted");
                }
            }
        }
        public DateTime InitProxyInstancesFinished
        {
            get { return _initProxyInstancesFinished; }
            internal set
            {
                if (_initProxyInstancesFinished != value)
                {
                    _initProxyInstancesFinished = value;
                    NotifyPropertyChanged("InitProxyInstancesFinished");
                }
            }
        }

        /// <summary>
        /// Package counts notify only when the value changes.
        /// </summary>
        int _preInitPackageCount = 0;
        public int PreInitPackageCount
        {
            get { return _preInitPackageCount; }
            internal set
            {
                if (_preInitPackageCount != value)
                {
                    _preInitPackageCount = value;
                    NotifyPropertyChanged("PreInitPackageCount");
                }
            }
        }

        internal int _postInitPackageCount = 0;
        /// <summary>
        /// Its backing field is internal, unlike _preInitPackageCount, so code in this assembly can
        /// also write the field directly and skip notification.
        /// </summary>
        public int PostInitPackageCount
        {
            get { return _postInitPackageCount; }
            internal set
            {
                if (_postInitPackageCount != value)
                {
                    _postInitPackageCount = value;
                    NotifyPropertyChanged("PostInitPackageCount");
                }
            }
        }

        /// <summary>
        /// The setter checks equality and notifies. The service's SetEventDispatcherWorkerThreads
        /// instead writes the field with Interlocked.Exchange and notifies only if its
        /// NotifyEnabled flag is set.
        /// </summary>
        public int EventDispatcherWorkerThreads
        {
            get { return _eventDispatcherWorkerThreads; }
            internal set
            {
                if (_eventDispatcherWorkerThreads != value)
                {
                    _eventDispatcherWorkerThreads = value;
                    NotifyPropertyChanged("EventDispatcherWorkerThreads");
                }
            }
        }
        /// <summary>
        /// Holds the latest reported queue length, which SetEventDispatcherQueue overwrites rather
        /// than adds to.
        /// </summary>
        internal int _eventDispatcherQueue = 0;

        public int EventDispatcherQueue
        {
            get { return _eventDispatcherQueue; }
            internal set
            {
                if (_eventDispatcherQueue != value)
                {
                    _eventDispatcherQueue = value;
                    NotifyPropertyChanged("EventDispatcherQueue");
                }
            }
        }
    }
}
